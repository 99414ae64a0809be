/*
 * Defines a content page that MvvmCross presents in the master pane of a master-detail layout,
 * typed to LeftMenuViewModel.
 */
using CalreRel.Core.ViewModels.Main;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Main
{
    [MvxMasterDetailPagePresentation(position: MasterDetailPosition.Master)]
    public partial class LeftMenuPage : MvxContentPage<LeftMenuViewModel>
    {
        public LeftMenuPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
