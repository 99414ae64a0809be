/*
 * Code-behind for the TestListViewModel page, presented as the master-detail detail page wrapped
 * in a navigation page that keeps history.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Test
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestListPage : MvxContentPage<TestListViewModel>
    {
        public TestListPage()
        {
            InitializeComponent();
            // An empty title leaves the back button on pages pushed above this one without this
            // page's title text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
