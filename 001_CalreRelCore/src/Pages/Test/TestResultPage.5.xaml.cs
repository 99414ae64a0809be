/*
 * Shows the test-result page in the detail pane of a master-detail layout, wrapped in a navigation
 * page and bound to TestResultViewModel.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Test
{
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, NoHistory = false, Position = MasterDetailPosition.Detail)]
    public partial class TestResultPage : MvxContentPage<TestResultViewModel>
    {
        public TestResultPage()
        {
            InitializeComponent();
              // An empty title here means pages pushed on top of this one show a back button
              // without text.
              NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
