/*
 * Picks the first screen at startup: an authenticated user goes to MainViewModel, anyone else goes
 * to the first page, and so does any failure. Before navigating, it turns every network change
 * into a "settingsupdated" message. It also applies the saved theme and follows later system theme
 * changes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.ViewModels.Main;

namespace CalreRel.Core
{
    public class AppStart : MvxAppStart
    {
        private readonly IWorkContext _workContext;
        public AppStart(IMvxApplication app, IMvxNavigationService mvxNavigationService, IWorkContext workContext)
            : base(app, mvxNavigationService)
        {
            _workContext = workContext;
        }
        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            try
            {
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                // After startup, each system theme change replaces the user theme, so the saved
                // Settings.AppTheme only holds until the first such change.
                Application.Current.RequestedThemeChanged += (s, a) => { Application.Current.UserAppTheme = a.RequestedTheme; };
                Application.Current.UserAppTheme = Settings.AppTheme;

                // A null work context counts as not signed in.
                if (_workContext is not null && _workContext.CurrentUserIsAuthenticated)
                {
                    return NavigationService.Navigate<MainViewModel, bool>(false);
                }

                return NavigationService.NavigateToFirstPage();

            }
            catch (Exception ex)
            {
                Logs.Log(ex);

                return NavigationService.NavigateToFirstPage();
            }
        }

        private static void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Sends true on every change, whether the network was gained or lost, so listeners
            // must read the connectivity state themselves.
            MessagingCenter.Instance.Send(new BoolMessage(true), "settingsupdated");
        }
    }
}
