/*
 * Part of an MvvmCross content page bound to BookDetailViewModel and kept in navigation history,
 * which builds its visual tree from XAML at runtime.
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
        void __InitComponentRuntime()
        {
            // Parses the XAML tied to this page type and applies it to this instance.
            Extensions.LoadFromXaml(this, typeof(BookDetailPage));
        }
    }
}
