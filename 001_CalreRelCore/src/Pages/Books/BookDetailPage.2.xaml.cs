/*
 * Xamarin.Forms page that MvvmCross binds to BookDetailViewModel and pushes as a content page kept
 * in navigation history.
 */
using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = false)]
    public partial class BookDetailPage : MvxContentPage<BookDetailViewModel>
    {
        public BookDetailPage()
        {
            // Builds the compiled XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
