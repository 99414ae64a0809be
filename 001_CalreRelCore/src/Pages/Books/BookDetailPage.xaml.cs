/*
 * Shows a book's details as a Xamarin.Forms page bound to BookDetailViewModel, which MvvmCross
 * presents while keeping it in navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    [MvxContentPagePresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetailPage : MvxContentPage<BookDetailViewModel>
    {
        public BookDetailPage()
        {
            // Builds the controls declared in this page's compiled XAML markup.
            InitializeComponent();
        }
    }
}
