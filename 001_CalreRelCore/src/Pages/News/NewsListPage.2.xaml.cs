/*
 * Declares a Xamarin.Forms page for NewsListViewModel, which MvvmCross shows wrapped in a
 * navigation page and keeps in the back history.
 */
using CalreRel.Core.ViewModels.News;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.News
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsListPage : MvxContentPage<NewsListViewModel>
    {
        public NewsListPage()
        {
            // Builds the controls from the compiled XAML, so they exist before anything uses them.
            InitializeComponent();
        }
    }
}
