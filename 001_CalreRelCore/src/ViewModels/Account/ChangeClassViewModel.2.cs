/*
 * Lets the current user choose which class groups they belong to and saves that choice. Prepare
 * stores the navigation flag, and Initialize starts LoadInitialData in the background, which sets
 * IsTeacher, fetches the selectable groups from the account service and pre-selects the groups the
 * user already has. ChangeClassCommand runs ChangeClasses, which collects the selected ids, adding
 * a teacher's chosen main group's class ids. It sends them to the service and re-syncs the user,
 * then either closes with the refreshed user or navigates to MainViewModel.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using System;
using CalreRel.Core.Services.Interfaces;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.ViewModels.Main;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    /// <summary>
    /// Receives a bool through Prepare and can hand a CurrentUser back when it closes itself.
    /// </summary>
    public class ChangeClassViewModel : BaseViewModel<bool, CurrentUser>
	{
        readonly IMvxNavigationService _navigationService;
        readonly IAccountService _accountService;
        readonly IWorkContext _workContext;

        public ChangeClassViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
        }

        /// <summary>
        /// Set from the navigation parameter in Prepare; ChangeClasses reads it after a successful
        /// save to choose between closing with the refreshed user and navigating to MainViewModel.
        /// </summary>
        bool _toProfilePage;
        public bool ToProfilePage
        {
            get => _toProfilePage; set
            {
                if (_toProfilePage == value) return;
                _toProfilePage = value;
                RaisePropertyChanged(() => ToProfilePage);
            }
        }

        public override void Prepare(bool parameter)
        {
            ToProfilePage = parameter;
        }

        ObservableCollection<SelectListItem> _userGroups;
        public ObservableCollection<SelectListItem> UserGroups
        {
            get => _userGroups;
            set
            {
                if (Equals(UserGroups, value))
                    return;

                SetProperty(ref _userGroups, value);
            }
        }

        /// <summary>
        /// Filled only for teachers; the ClassIds of the entry chosen as SelectedMainGroup are
        /// appended to the submitted ids.
        /// </summary>
        ObservableCollection<ClassGroupModel> _mainClassGroups;
        public ObservableCollection<ClassGroupModel> MainClassGroups
        {
            get => _mainClassGroups;
            set
            {
                if (Equals(MainClassGroups, value))
                    return;

                SetProperty(ref _mainClassGroups, value);
            }
        }

        ClassGroupModel _selectedMainGroup;
        public ClassGroupModel SelectedMainGroup
        {
            get => _selectedMainGroup;
            set
            {
                if (Equals(_selectedMainGroup, value))
                    return;

                SetProperty(ref _selectedMainGroup, value);
            }
        }

        public override Task Initialize()
        {
            // Initialize returns a completed task at once, so the page can show before the data
            // arrives; the view can bind to LoadInitialDataTask to follow the load.
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            return Task.FromResult(0);
        }

        private async Task LoadInitialData()
        {
            // This flag picks which lists load: teachers get main groups and branch groups, and
            // everyone else gets class groups only.
            IsTeacher = _workContext.CurrentUser.IsUserHasAnyOfRole(ProjectRoles.Teacher);

            if (IsTeacher)
            {
                MainClassGroups = await _accountService.GetMainUserGroupsSelectList();
                UserGroups = await _accountService.GetBranchGroupsId();
            }
            else
            {
                UserGroups = await _accountService.GetClassGroupsId();
            }

            // Items are matched by string: a user group with Id 12 marks the item whose Value is
            // "12" as selected. Items are only ever set to selected here, never cleared.
            foreach (var usrGroup in UserGroups)
            {
                if (_workContext.CurrentUser.UserGroups.Any(c => c.Id.ToString() == usrGroup.Value))
                {
                    usrGroup.Selected = true;
                }
            }
        }
        bool _isTeacher;
        public bool IsTeacher
        {
            get => _isTeacher; set
            {
                if (_isTeacher == value) return;
                _isTeacher = value;
                RaisePropertyChanged(() => IsTeacher);
            }
        }

        public ICommand CloseCommand => new Xamarin.Forms.Command(async () => await _navigationService.Close(this));
        MvxNotifyTask _loadInitialdataTask;
        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialdataTask;
            private set
            {
                if (Equals(_loadInitialdataTask, value))
                    return;
                _loadInitialdataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }
        public ICommand ChangeClassCommand => new Xamarin.Forms.Command(async () =>
        {
            // Each execution creates a new task that replaces the previous one in ChangeClassTask.
            ChangeClassTask = MvxNotifyTask.Create(ChangeClasses);
            await RaisePropertyChanged(() => ChangeClassTask);
        });

        MvxNotifyTask _changeClassTask;
        public MvxNotifyTask ChangeClassTask
        {
            get => _changeClassTask;
            private set
            {
                if (Equals(_changeClassTask, value))
                    return;
                _changeClassTask = value;
                RaisePropertyChanged(() => ChangeClassTask);
            }
        }
        private async Task ChangeClasses()
        {
            // The loading dialog stays up until the using block ends, so it also covers the save,
            // the re-sync and any alert.
            using (UserDialogs.Instance.Loading(T("changeclasspagemodel_loading_classsaving")))
            {
                // Each selected Value is converted to an int; for example, selected values "5" and
                // "7" give [5, 7].
                int[] selectedClasses =
                    UserGroups.Where(c => c.Selected)
                        .Select(c => Convert.ToInt32(c.Value)).ToArray();

                // For a teacher whose main group has ClassIds [9], the ids [5, 7] become [5, 7,
                // 9]; duplicates are kept.
                if (IsTeacher && SelectedMainGroup != null)
                {
                    selectedClasses = selectedClasses.Concat(SelectedMainGroup.ClassIds.ToArray()).ToArray();
                }

                // At least one non-zero id is required. An empty list, or one holding only zeros,
                // shows an alert and skips the service call.
                if (selectedClasses.Any(c => c != 0))
                {
                    var resultStatus = await _accountService.AddClassesToUserAsync(selectedClasses);
                    if (resultStatus.IsSuccess)
                    {
                        // The user is re-synced before closing so that the CurrentUser passed back
                        // already includes the newly added classes.
                        await _workContext.ReSyncCurrentUser(false);
                        if (ToProfilePage)
                        {
                            await _navigationService.Close<CurrentUser>(this, _workContext.CurrentUser);
                        }
                        else
                            await _navigationService.Navigate<MainViewModel>();
                    }
                    else
                        await UserDialogs.Instance.AlertAsync(resultStatus.Description, null, "Tamam");
                }
                else
                    await UserDialogs.Instance.AlertAsync("En az bir sınıf seçmeniz gerekmektedir.", null, "Tamam");
            }
        }
    }
}
