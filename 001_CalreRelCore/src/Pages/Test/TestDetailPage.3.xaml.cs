/*
 * Detail page bound to TestDetailViewModel, which MvvmCross shows in the detail area inside a
 * navigation page and keeps in back history.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Test
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestDetailPage : MvxContentPage<TestDetailViewModel>
    {
        public TestDetailPage()
        {
            InitializeComponent();

            // An empty title makes the back button on pages pushed above this one show no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
