/*
 * Presents the solution view model's page as a master-detail detail wrapped in a navigation page.
 * It sets the view model's solution-change callback on first appearance only, and shows the
 * loading element while the web view navigates.
 */
using CalreRel.Core.Controls;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.ViewModels.Solution;
using FFImageLoading.Forms;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Solution
{
    [MvxMasterDetailPagePresentation(
        Position = MasterDetailPosition.Detail,
        WrapInNavigationPage = true,
        NoHistory = false)]
    public partial class SolutionPage : MvxContentPage<SolutionViewModel>
    {
        public SolutionPage()
        {
            _firstTime = true;
            InitializeComponent();
            // Pages pushed from here show a back button without title text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
        
        bool _firstTime;
        protected override void OnAppearing()
        {
            // OnAppearing fires on every return to view, so the flag limits the assignment to
            // once.
            if (_firstTime)
            {
                ViewModel.OnSolutionChange = question =>
                {
                };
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
            loading.IsVisible = true;
        }
    }
}
