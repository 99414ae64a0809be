/*
 * Home view bound to HomeViewModel, which MvvmCross presents as the detail pane of a master-detail
 * layout, wrapped in a navigation page without back history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    public partial class HomePage : MvxContentPage<ViewModels.Home.HomeViewModel>
    {
        public HomePage()
        {
            // Builds the controls declared in the matching XAML, so named elements exist only
            // after this call.
            InitializeComponent();
        }
    }
}
