/*
 * Page bound to NewsViewModel, shown in the master-detail detail area and wrapped in a navigation
 * page.
 */
namespace CalreRel.Core.Pages.News
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using CalreRel.Core.ViewModels.News;

    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class NewsDetailPage : MvxContentPage<NewsViewModel>
    {
        public NewsDetailPage()
        {
            // Loads the paired XAML markup to create the page's controls.
            InitializeComponent();
        }
    }
}
