/*
 * Acts as the app's root master-detail page; the first time it appears it runs the view model's
 * commands to show the left menu, then the home view, and then continues with the base appearing
 * logic.
 */
using CalreRel.Core.ViewModels.Main;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Root, WrapInNavigationPage = false, NoHistory = true)]
    public partial class MainPage : MvxMasterDetailPage<MainViewModel>
    {
        /// <summary>
        /// Set in the constructor and cleared after the first OnAppearing, so later reappearances
        /// don't show the menu and home views again.
        /// </summary>
        private bool _firstTime;

        public MainPage()
        {
            _firstTime = true;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                ViewModel.ShowLeftMenuViewModelCommand.Execute(null);
                ViewModel.ShowHomeViewModelCommand.Execute(null);
                _firstTime = false;
            }
            base.OnAppearing();
        }
    }
}
