/*
 * Main MvvmCross view model: it takes a login flag through Prepare, then starts an app-settings
 * sync in Initialize and exposes commands that navigate to the left menu and home screens.
 * MvvmCross calls Prepare before Initialize, so the flag is set before the sync starts. Initialize
 * returns at once, and LoadInitialDataTask lets bindings follow the sync's progress.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Xamarin.Forms;
using CalreRel.Core.AppContext;
using CalreRel.Core.ViewModels.Home;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CalreRel.Core.Services.Interfaces;

namespace CalreRel.Core.ViewModels.Main
{
    public class MainViewModel : BaseViewModel<bool>
    {


        public MainViewModel(IMvxNavigationService navigationService, IWorkContext workContext)
        {
            this._navigationService = navigationService;
            this._workContext = workContext;            
        }

        bool _isNewLogin;
        /// <summary>
        /// Private, so only this class reads it; change notification fires only when the value
        /// actually differs.
        /// </summary>
        private bool IsNewLogin
        {
            get => _isNewLogin;
            set
            {
                if (_isNewLogin == value)
                    return;

                _isNewLogin = value;
                RaisePropertyChanged(() => IsNewLogin);
            }
        }

        /// <summary>
        /// Receives the navigation parameter, which MvvmCross passes in before Initialize runs.
        /// </summary>
        public override void Prepare(bool isNewLogin)
        {
            IsNewLogin = isNewLogin;
        }

        #region Properties
        /// <summary>
        /// Initialize
        /// </summary>
        public override Task Initialize()
        {
            // Wrapping the sync in MvxNotifyTask starts it without blocking Initialize, so the
            // view can appear while settings load.
            LoadInitialDataTask = MvxNotifyTask.Create(() => LoadInitialData());
            return Task.CompletedTask;
        }

        MvxNotifyTask _loadInitialDataTask;
        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                    return;

                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }
        #endregion

        #region Command
        private async Task LoadInitialData()
        {
            try
            {
                // The service is resolved from the IoC container each time this runs rather than
                // injected through the constructor.
                IMainService mainService = Mvx.IoCProvider.Resolve<IMainService>();
                await mainService.SyncAppSettings();
            }
            catch (Exception ex)
            {
                // Any failure, including one while resolving the service, is logged and swallowed,
                // so the notify task completes without a fault.
                Logs.Log(ex);
            }
        }

        public ICommand ShowLeftMenuViewModelCommand
        {
            get
            {
                // The getter builds a new Command on every access; executing it awaits navigation
                // to the left menu.
                return new Command(async () =>
                {
                    await _navigationService.Navigate<LeftMenuViewModel>();
                });
            }
        }

        public ICommand ShowHomeViewModelCommand
        {
            get
            {
                // Same pattern as the left-menu command, navigating to the home view model
                // instead.
                return new Command(async () =>
                {
                    await _navigationService.Navigate<HomeViewModel>();
                });
            }
        }
        #endregion

    }
}
