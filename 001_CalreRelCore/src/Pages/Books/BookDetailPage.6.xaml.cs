/*
 * Code-behind for an MvvmCross content page bound to BookDetailViewModel, kept in navigation
 * history because NoHistory is false.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Books;

namespace CalreRel.Core.Pages.Books
{
    [MvxContentPagePresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetailPage : MvxContentPage<BookDetailViewModel>
    {
        public BookDetailPage()
        {
            // Builds the page's compiled XAML content; named elements are unset until this runs.
            InitializeComponent();
		}
    }
}
