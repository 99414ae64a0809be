/*
 * Shows TestDetailViewModel in the detail area of a master-detail layout, wrapped in a navigation
 * page and kept in back history.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(
        MasterDetailPosition.Detail,
        WrapInNavigationPage = true,
        NoHistory = false,
        Position = MasterDetailPosition.Detail)]
    public partial class TestDetailPage : MvxContentPage<TestDetailViewModel>
    {
        public TestDetailPage()
        {
            InitializeComponent();
            // An empty title makes pages pushed on top of this one show a back button without this
            // page's title text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
