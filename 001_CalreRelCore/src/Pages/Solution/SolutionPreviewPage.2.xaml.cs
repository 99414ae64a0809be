/*
 * Hosts a navigation-wrapped solution preview page that shows a loading indicator while its web
 * view navigates and gives the view model an empty solution-change handler on first appearance.
 */
using CalreRel.Core.Models.Solution;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Solution
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class SolutionPreviewPage : MvxContentPage<SolutionPreviewViewModel>
    {
        public SolutionPreviewPage()
        {
            _firstTime = true;
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                // This runs in OnAppearing rather than the constructor, and only once, so later
                // reappearances do not reset the handler.
                ViewModel.OnSolutionChange = (SolutionModel solution) => { };
                _firstTime = false;
            }

            base.OnAppearing();
        }

        private void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            loading.IsVisible = false;
        }

        private void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // This is hidden again in WebView_OnNavigated, so each page load toggles the
            // indicator.
            loading.IsVisible = true;
        }
    }
}
