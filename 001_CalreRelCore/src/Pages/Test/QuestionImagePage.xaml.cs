/*
 * Shows the question image page and switches it to full screen whenever its allocated size is
 * wider than tall. In that case it hides the status bar, through the platform's IStatusBar
 * service, and the navigation bar, and otherwise shows both again.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.VideoLibrary;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Test;

namespace CalreRel.Core.Pages.Test
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionImagePage : MvxContentPage<QuestionImageViewModel>
    {
        public QuestionImagePage()
        {
            InitializeComponent();
            // Pages pushed on top of this one show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A square allocation (width equal to height) counts as portrait and keeps both bars
            // shown.
            if (width > height)
            {
                ToFullScreen();
            }
            else
            {
                ExitFullScreen();
            }
        }
        private void ToFullScreen()
        {
            // Each call looks up the platform IStatusBar implementation again.
            DependencyService.Get<IStatusBar>().HideStatusBar();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void ExitFullScreen()
        {
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
