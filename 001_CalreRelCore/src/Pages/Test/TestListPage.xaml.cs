/*
 * Code-behind for a list page shown in the master-detail detail area, wrapped in a navigation page
 * and kept in back history.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestListPage : MvxContentPage<TestListViewModel>
    {
        public TestListPage()
        {
            InitializeComponent();
            // An empty back-button title leaves pages pushed on top of this one without text
            // beside their back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
