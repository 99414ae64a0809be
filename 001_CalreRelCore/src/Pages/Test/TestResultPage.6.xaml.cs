/*
 * Code-behind for the test result screen, which MvvmCross presents as a detail page wrapped in a
 * navigation page and bound to TestResultViewModel.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestResultPage : MvxContentPage<TestResultViewModel>
    {
        public TestResultPage()
        {
            InitializeComponent();
            // Pages pushed above this one show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
