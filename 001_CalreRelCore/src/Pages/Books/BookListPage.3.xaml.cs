/*
 * Book list screen bound to BookListViewModel, which MvvmCross places in the master-detail detail
 * area inside a navigation page, kept in back history.
 */
using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail, NoHistory = false)]
    public partial class BookListPage : MvxContentPage<BookListViewModel>
    {
        public BookListPage()
        {
            // Builds the controls declared in the page's XAML; they are not usable until this call
            // runs.
            InitializeComponent();
        }
    }
}
