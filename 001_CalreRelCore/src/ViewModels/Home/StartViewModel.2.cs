/*
 * A start-screen view model that builds a login child and a solution-list child from injected
 * services, then initializes both in sequence in the background once it is itself initialized.
 * Initialize wraps that sequence in an MvxNotifyTask exposed as a bindable property, so views can
 * follow its progress, and returns at once. If either child initialization throws, the exception
 * is caught and an alert is shown instead.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.Account;
using CalreRel.Core.ViewModels.Profile;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace CalreRel.Core.ViewModels.Home
{
    public class StartViewModel : BaseViewModel
    {
        private LoginViewModel _loginViewModel;
        private SolutionListViewModel _solutionListViewModel;
        private MvxNotifyTask _loadInitialDataTask;

        public LoginViewModel LoginViewModel
        {
            set
            {
                // Setting the same instance again skips both the assignment and the change
                // notification.
                if (Equals(_loginViewModel, value))
                {
                    return;
                }

                _loginViewModel = value;
                RaisePropertyChanged(() => LoginViewModel);
            }
            get { return _loginViewModel; }
        }

        public SolutionListViewModel SolutionListViewModel
        {
            set
            {
                if (Equals(_solutionListViewModel, value))
                {
                    return;
                }

                _solutionListViewModel = value;
                RaisePropertyChanged(() => SolutionListViewModel);
            }
            get { return _solutionListViewModel; }
        }


        public StartViewModel(
            IMvxNavigationService navigationService,
            IAccountService accountService,
            IWorkContext workContext,
            IBookService bookService)
        {
            LoginViewModel = new LoginViewModel(navigationService, accountService, workContext);
           
            SolutionListViewModel = new SolutionListViewModel(navigationService, bookService);
        }
        public override Task Initialize()
        {

            // The sequence starts here but is not awaited, so Initialize completes immediately and
            // bindings follow progress through LoadInitialDataTask.
            LoadInitialDataTask = MvxNotifyTask.Create(RunInitialData());

            return Task.FromResult(0);
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                {
                    return;
                }

                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }


        private async Task RunInitialData()
        {
            try
            {
                await LoginViewModel.Initialize();
                // Runs only after the login initialization finishes; if that throws, this call is
                // skipped.
                await SolutionListViewModel.Initialize();
            }

            catch (Exception)
            {
                // An exception from either child ends up here, so a failure shows a single alert
                // rather than faulting the notify task.
                await UserDialogs.Instance.AlertAsync("Sunucu bağlantısı kurulamadı!");
            }
           
        }
    }
}
