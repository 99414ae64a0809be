/*
 * Page for TestResultViewModel, presented in the master-detail detail pane, wrapped in a
 * navigation page and kept in back history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Test;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestResultPage : MvxContentPage<TestResultViewModel>
    {
        public TestResultPage()
        {
            InitializeComponent();
            // An empty title makes pages pushed above this one show a back button without text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
