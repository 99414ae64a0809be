/*
 * Shows the list page for TestListViewModel as the master-detail detail, wrapped in a navigation
 * page that keeps history.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using static Xamarin.Forms.NavigationPage;

namespace CalreRel.Core.Pages.Test
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestListPage : MvxContentPage<TestListViewModel>
    {
        public TestListPage()
        {
            InitializeComponent();
            // An empty title means pages pushed above this one show their back button without this
            // page's title text.
            SetBackButtonTitle(this, string.Empty);
        }
    }
}
