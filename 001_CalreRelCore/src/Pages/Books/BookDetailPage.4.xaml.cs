using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    /// <summary>
    /// The generic argument ties this page to BookDetailViewModel; NoHistory = false keeps the page
    /// in the navigation stack so back navigation can return.
    /// </summary>
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = false)]
    [Xamarin.Forms.Xaml.XamlFilePath("Pages\\Books\\BookDetailPage.xaml")]
    public partial class BookDetailPage : MvxContentPage<BookDetailViewModel>
    {
    }
}
