/*
 * Supplies the menu pane of a master-detail layout, bound to LeftMenuViewModel; its toggle handler
 * shows or hides that pane on the parent page.
 */
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Main
{
    using System;
    using MvvmCross.Forms.Presenters.Attributes;
    using CalreRel.Core.ViewModels.Main;

    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
    public partial class LeftMenuPage : MvxContentPage<LeftMenuViewModel>
    {
        public LeftMenuPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }

        public void ToggleClicked(object sender, EventArgs e)
        {
            // Does nothing unless the direct parent is an MvxMasterDetailPage; flipping
            // IsPresented opens a closed menu or closes an open one.
            if (Parent is MvxMasterDetailPage mdp)
                mdp.IsPresented = !mdp.IsPresented;
        }
    }
}
