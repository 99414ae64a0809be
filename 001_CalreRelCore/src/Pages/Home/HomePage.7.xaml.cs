/*
 * Code-behind for the home page that MvvmCross shows in the master-detail detail pane, wrapped in
 * a navigation page with no history; it indents the logo grid when Constants.ShowOptikQrOnToolBar
 * is set.
 */
using System;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Home;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo", Position = MasterDetailPosition.Detail)]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
        public HomePage()
        {
            try
            {
                InitializeComponent();
                // Left margin is 30 when the flag is true and 0 otherwise; the other sides stay 0.
                int margin = Constants.ShowOptikQrOnToolBar ? 30 : 0;
                homeLogoGrid.Margin = new Xamarin.Forms.Thickness(margin, 0, 0, 0);
            }
            catch (Exception)
            {
            }           
        }
    }
}
