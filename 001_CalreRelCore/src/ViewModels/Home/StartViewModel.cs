/*
 * Hosts a login view model and a solution list view model side by side, building both from the
 * injected services. Initialize returns at once and hands the loading work to an MvxNotifyTask
 * exposed through LoadInitialDataTask, which bindings can watch. That work initializes the login
 * child and then the solution list child, one after the other.
 */
using System.Threading.Tasks;
using CalreRel.Core.AppContext;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Account;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace CalreRel.Core.ViewModels.Home
{
    public class StartViewModel : BaseViewModel
    {


        private LoginViewModel _loginViewModel;
        private SolutionListViewModel _solutionListViewModel;
        /// <summary>
        /// Holds the wrapper around RunInitialData; it stays null until Initialize runs.
        /// </summary>
        private MvxNotifyTask _loadInitialDataTask;

        public LoginViewModel LoginViewModel
        {
            set
            {
                // Skips the change notification when the same instance is assigned again.
                if (Equals(_loginViewModel, value))
                    return;

                _loginViewModel = value;
                RaisePropertyChanged(() => LoginViewModel);
            }
            get => _loginViewModel;
        }

        public SolutionListViewModel SolutionListViewModel
        {
            set
            {
                if (Equals(_solutionListViewModel, value))
                    return;

                _solutionListViewModel = value;
                RaisePropertyChanged(() => SolutionListViewModel);
            }
            get => _solutionListViewModel;
        }

        public StartViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext, IBookService bookService)
        {
            _workContext = workContext;

            LoginViewModel = new LoginViewModel(navigationService, accountService, workContext);
            SolutionListViewModel = new SolutionListViewModel(navigationService, bookService);
        }

        public override Task Initialize()
        {
            // Returning a completed task right away lets navigation finish without waiting for the
            // children to load; progress and errors are followed through LoadInitialDataTask
            // instead.
            LoadInitialDataTask = MvxNotifyTask.Create(RunInitialData());
            return Task.FromResult(0);
        }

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

        private async Task RunInitialData()
        {
            try
            {
                // If login initialization throws, the solution list is never initialized, and the
                // exception is logged rather than passed on to the caller.
                await LoginViewModel.Initialize();
                await SolutionListViewModel.Initialize();
            }
            catch (global::System.Exception exception)
            {
                Logs.Log(exception);
            }
        }
    }
}
