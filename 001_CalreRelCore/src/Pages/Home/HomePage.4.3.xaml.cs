/*
 * A content page bound to HomeViewModel, presented as the detail pane of a master-detail layout.
 */
using CalreRel.Core.ViewModels.Home;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Home {
    /// <summary>
    /// Wrapped in a navigation page and kept out of navigation history.
    /// </summary>
    [MvxMasterDetailPagePresentation(
                             MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    public class HomePage : MvxContentPage<HomeViewModel> {
    }
}
