/*
 * Code-behind for a detail page, wrapped in a navigation page and bound to
 * BookActivitiesViewModel, whose web view's navigation events show and hide a loading element.
 */
namespace CalreRel.Core.Pages.Books
{
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using System.Diagnostics.CodeAnalysis;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ViewModels.Books;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class BookActivitiesPage : MvxContentPage<BookActivitiesViewModel>
    {
        public BookActivitiesPage()
        {
            this.InitializeComponent();

            // Pages pushed above this one get a back button with no title text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        private void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            this.loading.IsVisible = false;
        }

        private void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Shown at each navigation start; the Navigated handler hides it again.
            this.loading.IsVisible = true;
        }
    }
}
