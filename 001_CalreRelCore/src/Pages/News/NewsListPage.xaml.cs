/*
 * Code-behind for an MvvmCross page bound to NewsListViewModel, shown inside a navigation page and
 * kept in the navigation history.
 */
using CalreRel.Core.ViewModels.News;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class NewsListPage : MvxContentPage<NewsListViewModel>
    {
        public NewsListPage ()
        {
           // Loads the compiled XAML layout, which must happen before any named element is used.
           InitializeComponent ();
        }
    }
}
