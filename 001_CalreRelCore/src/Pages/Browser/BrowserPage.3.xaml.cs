/*
 * Hosts BrowserViewModel in a web view page and toggles the loading indicator: shown while a
 * navigation starts, hidden when it completes.
 */
using CalreRel.Core.ViewModels.Browser;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Browser
{
    [MvxContentPagePresentation(NoHistory = false)]
    public partial class BrowserPage : MvxContentPage<BrowserViewModel>
    {
        public BrowserPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The navigation result is ignored, so the indicator also hides after failed loads.
        /// </summary>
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
