/*
 * Code-behind for a menu page that MvvmCross places in the master pane of a master-detail layout;
 * its click handler shows or hides that pane by flipping the parent page's IsPresented flag.
 */
using CalreRel.Core.ViewModels.Main;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Main
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Master)]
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
            var MDP = this.Parent as MvxMasterDetailPage;
            // The as-cast yields null when the page's direct parent is not an MvxMasterDetailPage,
            // so the handler then does nothing.
            if (MDP == null)
            {
                return;
            }
            MDP.IsPresented = !MDP.IsPresented;
        }
    }
}
