/*
 * Builds the tabbed start page for StartViewModel, shown inside a navigation page with no back
 * history; on Android it hides that navigation bar and puts the tabs at the bottom.
 */
using CalreRel.Core.ViewModels.Home;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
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
                    // The presentation attribute wraps this page in a NavigationPage, so its bar
                    // is hidden here.
                    NavigationPage.SetHasNavigationBar(this, false);

                    var moptions = this.On<Android>();
                    // Android tabbed pages place tabs at the top by default.
                    moptions.SetToolbarPlacement(ToolbarPlacement.Bottom);
                }
            }
            catch
            {
            }
        }
    }
}
