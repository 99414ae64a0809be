/*
 * Defines a Xamarin.Forms page typed to BookListViewModel, which MvvmCross shows in the detail
 * pane of a master-detail layout, wrapped in a navigation page.
 */
using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookListPage : MvxContentPage<BookListViewModel>
    {
        public BookListPage()
        {
            // Builds the controls declared in the page's XAML, so it must run before anything in
            // the page uses them.
            InitializeComponent();
        }
    }
}
