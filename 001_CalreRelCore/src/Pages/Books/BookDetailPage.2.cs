using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    /// <summary>
    /// NoHistory = false keeps this page on the navigation stack, so the user can navigate back
    /// from it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = false)]
    public partial class BookDetailPage : MvxContentPage<BookDetailViewModel>
    {
    }
}
