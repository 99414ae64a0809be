/*
 * MvvmCross content page bound to BookDetailViewModel, kept in navigation history, with its XAML
 * compiled at build time.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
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
            // Loads the controls declared in XAML; they stay null until this runs.
            InitializeComponent();
        }
    }
}
