/*
 * Code-behind for a page bound to BrowserViewModel that shows the element named loading while the
 * web view navigates and hides it once navigation finishes.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Browser;

namespace CalreRel.Core.Pages.Browser
{
    [MvxContentPagePresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowserPage : MvxContentPage<BrowserViewModel>
    {
        public BrowserPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs after each navigation completes, whether or not it succeeded, so the indicator
        /// clears on failed loads too.
        /// </summary>
        private void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            loading.IsVisible = false;
        }

        /// <summary>
        /// Shows the indicator at the start of every navigation, including link clicks inside the
        /// page.
        /// </summary>
        private void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            loading.IsVisible = true;
        }
    }
}
