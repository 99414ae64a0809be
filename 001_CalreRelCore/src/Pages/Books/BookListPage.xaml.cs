/*
 * Code-behind for a Xamarin.Forms page typed to BookListViewModel, which MvvmCross shows in the
 * master-detail detail area inside a navigation page.
 */
using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class BookListPage : MvxContentPage<BookListViewModel>
    {
        public BookListPage()
        {
            // Builds the controls from the XAML, which the XamlCompilation attribute compiles at
            // build time.
            InitializeComponent();
        }
    }
}
