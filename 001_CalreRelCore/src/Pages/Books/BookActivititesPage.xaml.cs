/*
 * Detail page for the book activities view model, wrapped in a navigation page, which shows a
 * loading element while its web view navigates: the navigating handler shows it and the navigated
 * handler hides it again.
 */
using CalreRel.Core.ViewModels.Books;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Books
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookActivitiesPage : MvxContentPage<BookActivitiesViewModel>
    {
        public BookActivitiesPage()
        {
            // Must run first, since it creates the loading element the handlers use.
            InitializeComponent();

            // Pages pushed on top of this one show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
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
