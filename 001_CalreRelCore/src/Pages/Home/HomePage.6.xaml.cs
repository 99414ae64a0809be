/*
 * Home view for HomeViewModel, shown as the detail pane of a master-detail layout, wrapped in a
 * navigation page and kept out of history.
 */
using CalreRel.Core.ViewModels.Home;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
        public HomePage()
        {
            // Any exception from XAML loading is swallowed here, so the page is still constructed
            // if InitializeComponent throws.
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {

            }
        }
    }
}
