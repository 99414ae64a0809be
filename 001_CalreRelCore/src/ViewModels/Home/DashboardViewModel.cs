/*
 * Drives a dashboard screen: initializing sets a refreshing flag and starts a user check in the
 * background, wrapped in a notify task for binding, and the flag is cleared when the check ends,
 * whether it succeeds or throws. A command navigates to the notification list.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using CalreRel.Core.AppContext;
using CalreRel.Core.ViewModels.Notification;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Home {
    public class DashboardViewModel : BaseViewModel {
        #region Private Fields
        private readonly IWorkContext _workContext;
        private readonly IMvxNavigationService _navigationService;
        private bool _isRefreshing;
        private MvxNotifyTask _loadInitialDataTask;
        #endregion

        #region Constructors
        public DashboardViewModel(IWorkContext workContext, IMvxNavigationService navigationService) {
            _workContext = workContext;
            _navigationService = navigationService;
        }
        #endregion

        #region Properties, Indexers
        public bool IsRefreshing {
            get { return _isRefreshing; }
            set {
                if(_isRefreshing == value) {
                    return;
                }
                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// Returns an already completed task, so startup does not wait for the user check; its
        /// progress is exposed through LoadInitialDataTask instead.
        /// </summary>
        public override Task Initialize() {
            IsRefreshing = true;

            Task.Delay(10);
            LoadInitialDataTask = MvxNotifyTask.Create(RunInitialData());

            return Task.FromResult(0);
        }
        /// <summary>
        /// Notifies bindings only when a different task instance is assigned.
        /// </summary>
        public MvxNotifyTask LoadInitialDataTask {
            get => _loadInitialDataTask;
            private set {
                if(Equals(_loadInitialDataTask, value)) {
                    return;
                }
                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }
        /// <summary>
        /// Failures from CheckUser are logged and swallowed, and finally resets IsRefreshing so the
        /// indicator stops either way.
        /// </summary>
        private async Task RunInitialData() {
            try {
                await _workContext.CheckUser();
            } catch(Exception e) {
                Logs.Log(e);
            } finally {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Builds a new Command on each read of the property.
        /// </summary>
        public ICommand ToNotificationsCommand => new Command(async () => { await _navigationService.Navigate<NotificationListViewModel>(); });
        #endregion
    }
}
