/*
 * Sets up the tabbed start page bound to StartViewModel, shown inside a navigation page that keeps
 * no back history; on Android it also hides the navigation bar and places the tabs at the bottom.
 */
using System;

using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;

using Xamarin.Forms;
using CalreRel.Core.ViewModels.Home;
using CalreRel.Core.Pages.Solution;
using CalreRel.Core.Pages.Account;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;


namespace CalreRel.Core.Pages.Home
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = true)]
    public partial class StartPage : MvxTabbedPage<StartViewModel>
    {
        public StartPage()
        {
            try
            {
                InitializeComponent();

                if (Device.RuntimePlatform == Device.Android)
                {
                    NavigationPage.SetHasNavigationBar(this, false);
                    // Android tabs default to the top of the screen; this moves them to the
                    // bottom.
                    this.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
