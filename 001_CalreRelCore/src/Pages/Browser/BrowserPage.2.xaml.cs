/*
 * Hosts a web view bound to BrowserViewModel and shows the loading element from the start of each
 * navigation until that navigation ends.
 */
using CalreRel.Core.ViewModels.Browser;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Browser
{
    [MvxContentPagePresentation(NoHistory = false)]
    public partial class BrowserPage : MvxContentPage<BrowserViewModel>
    {

        public BrowserPage()
        {
            InitializeComponent();
        }

        private void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Hides the indicator after every navigation, whatever its outcome, because the
            // event's result is not checked.
            loading.IsVisible = false;
        }

        private void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            loading.IsVisible = true;
        }
    }
}
