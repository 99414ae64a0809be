namespace CalreRel.Core.Pages.Solution
{
    using MvvmCross.Forms.Views;
    using MvvmCross.Forms.Presenters.Attributes;
    using CalreRel.Core.ViewModels.Solution;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ImageSolutionPage : MvvmCross.Forms.Views.MvxContentPage<CalreRel.Core.ViewModels.Solution.ImageSolutionViewModel>
    {
        public ImageSolutionPage()
        {
            this.InitializeComponent();

            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width > height)
            {
                ToFullScreen();
                return;
            }

            ExitFullScreen();
        }

        private void ToFullScreen()
        {
            Xamarin.Forms.DependencyService.Get<CalreRel.Core.VideoLibrary.IStatusBar>().HideStatusBar();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void ExitFullScreen()
        {
            Xamarin.Forms.DependencyService.Get<CalreRel.Core.VideoLibrary.IStatusBar>().ShowStatusBar();
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
