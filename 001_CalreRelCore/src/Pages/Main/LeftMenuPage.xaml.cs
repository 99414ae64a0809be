/*
 * Menu page shown in the master pane of a master-detail layout; its toggle handler opens or closes
 * that pane.
 */
using CalreRel.Core.ViewModels.Main;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Main
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeftMenuPage : MvvmCross.Forms.Views.MvxContentPage<LeftMenuViewModel>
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
        
            // The handler does anything only when this page's direct parent is a MasterDetailPage;
            // otherwise it returns with no effect.
            if (!(Parent is Xamarin.Forms.MasterDetailPage master))
                return;

            // Flipping IsPresented closes a shown menu and opens a hidden one.
            master.IsPresented = !master.IsPresented;
        }
    }
}
