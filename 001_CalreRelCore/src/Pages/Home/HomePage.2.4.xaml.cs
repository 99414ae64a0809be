/*
 * Defines the home page bound to HomeViewModel, which MvvmCross shows as the detail pane of a
 * master-detail layout, wrapped in a navigation page, with no back history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Position = MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, Icon = "logo")]
    public partial class HomePage : MvxContentPage<ViewModels.Home.HomeViewModel>
    {
        public HomePage()
        {
            // Loads the controls declared in the page's XAML, so it has to run before the page is
            // shown.
            InitializeComponent();
        }
    }
}
