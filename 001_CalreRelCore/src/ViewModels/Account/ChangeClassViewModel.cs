/*
 * Lets the current user choose class and branch groups and save them to their account. Initialize
 * starts LoadInitialData in the background; the view binds to LoadInitialDataTask, and it loads
 * the groups and marks the ones the user already belongs to. Picking an item through the Class
 * property toggles its Selected flag. ChangeClassCommand runs ChangeClasses, which sends the
 * selected ids to the account service and re-syncs the work context. It then either closes with
 * the refreshed user or opens the main page, depending on the flag passed to Prepare.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Main;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    /// <summary>
    /// Takes a bool navigation parameter and can close with a CurrentUser result for the caller.
    /// </summary>
    public class ChangeClassViewModel : BaseViewModel<bool, CurrentUser>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly IWorkContext _workContext;

        public ChangeClassViewModel(
            IMvxNavigationService navigationService,
            IAccountService accountService,
            IWorkContext workContext)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
        }

        /// <summary>
        /// Chooses the exit route after a successful save: true closes back to the caller with the
        /// user, false navigates to MainViewModel.
        /// </summary>
        private bool _toProfilePage;
        public bool ToProfilePage {
            get => _toProfilePage;
            set {
                if (_toProfilePage == value) {
                    return;
                }

                _toProfilePage = value;
                RaisePropertyChanged(() => ToProfilePage);
            }
        }

        public override void Prepare(bool parameter)
        {
            ToProfilePage = parameter;
        }

        /// <summary>
        /// Replacing this collection also re-raises ClassSelectedCommand, whose getter builds a new
        /// Command on each read.
        /// </summary>
        private ObservableCollection<SelectListItem> _userGroups;
        public ObservableCollection<SelectListItem> UserGroups {
            get => _userGroups;
            set {
                if(Equals(_userGroups, value)) {
                    return;
                }

                SetProperty(ref _userGroups, value);
                RaisePropertyChanged(() => ClassSelectedCommand);
            }
        }

        private SelectListItem _class;

        /// <summary>
        /// Acts as a tap handler: a non-null assignment toggles the item and then resets to null.
        /// Without the reset, the Equals guard would ignore a second tap on the same item. The
        /// nested null assignment raises the change and stops at the null check.
        /// </summary>
        public SelectListItem Class
        {
            get => _class;
            set
            {
                if (Equals(_class, value))
                {
                    return;
                }

                _class = value;
                RaisePropertyChanged(() => Class);

                if (_class == null) return;

                ClassSelectedCommand.Execute(_class);
                Class = null;
            }
        }

        /// <summary>
        /// Flips Selected on every item whose IntValue matches the tapped one, then rebuilds the
        /// collection. The new instance fails the Equals check in the UserGroups setter, so bound
        /// lists are notified and redraw.
        /// </summary>
        public ICommand ClassSelectedCommand => new Command<SelectListItem>(classRoom =>
        {
            foreach (var usrGrp in UserGroups.Where(cr => cr.IntValue == classRoom.IntValue))
            {
                usrGrp.Selected = !usrGrp.Selected;
            }
            UserGroups = new ObservableCollection<SelectListItem>(UserGroups);
        });


        private ObservableCollection<ClassGroupModel> _mainClassGroups;
        public ObservableCollection<ClassGroupModel> MainClassGroups {
            get => _mainClassGroups;
            set
            {
                if(Equals(_mainClassGroups, value)) {
                    return;
                }
                
                SetProperty(ref _mainClassGroups, value);
            }
        }

        /// <summary>
        /// Teacher-only main group; its ClassIds are added to the saved ids in ChangeClasses.
        /// </summary>
        private ClassGroupModel _selectedMainGroup;
        public ClassGroupModel SelectedMainGroup {
            get => this._selectedMainGroup;
            set {
                if (Equals(_selectedMainGroup, value)) {
                    return;
                }

                SetProperty(ref _selectedMainGroup, value);
            }
        }

        /// <summary>
        /// Returns at once; loading state and errors are exposed through LoadInitialDataTask.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            return Task.FromResult(0);
        }

        private bool _isTeacher;
        public bool IsTeacher {
            get => _isTeacher;
            set {
                if (_isTeacher == value) {
                    return;
                }
                _isTeacher = value;
                RaisePropertyChanged(() => IsTeacher);
            }
        }

        /// <summary>
        /// Closes without a result value.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
                await _navigationService.Close(this));

        private MvxNotifyTask _loadInitialDataTask;
        private MvxNotifyTask _changeClassTask;

        public MvxNotifyTask ChangeClassTask {
            get => _changeClassTask;
            private set {
                if(Equals(_changeClassTask, value)) {
                    return;
                }

                _changeClassTask = value;
                RaisePropertyChanged(() => ChangeClassTask);
            }
        }

        public MvxNotifyTask LoadInitialDataTask {
            get => _loadInitialDataTask; 
            private set {
                if (Equals(_loadInitialDataTask, value)) {
                    return;
                }

                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        /// <summary>
        /// Teachers get main groups plus branch groups, others get class groups; both paths fill
        /// UserGroups before the marking loop.
        /// </summary>
        private async Task LoadInitialData()
        {
            this.IsTeacher = this._workContext.CurrentUser.IsTeacher;
            if (this.IsTeacher) {
                this.MainClassGroups = await this._accountService.GetMainUserGroupsSelectList();
                this.UserGroups = await this._accountService.GetBranchGroupsId();

                if (this._workContext.CurrentUser.UserClasses.Any()) {
                    // Only the first user class is used: if it has Id 12, the first main group
                    // whose ClassIds contains 12 becomes SelectedMainGroup, or null if none does.
                    var class1 = this._workContext.CurrentUser.UserClasses.Select(c => c.Id).FirstOrDefault();
                    this.SelectedMainGroup = this.MainClassGroups.FirstOrDefault(c => c.ClassIds.Contains(class1));
                }
            }
            else {
                this.UserGroups = await _accountService.GetClassGroupsId();
            }

            // Ids are compared as strings against item Value, so the user's group Id 7 marks the
            // item whose Value is "7".
            foreach (var usrGroup in UserGroups)
            {
                if (this._workContext.CurrentUser.UserGroups.Any(c => c.Id.ToString() == usrGroup.Value))
                {
                    usrGroup.Selected = true;
                }
            }
        }

        /// <summary>
        /// The task is stored in ChangeClassTask so the view can observe the running save.
        /// </summary>
        public ICommand ChangeClassCommand => new Command(async () =>
        {
            ChangeClassTask = MvxNotifyTask.Create(ChangeClasses);
            await RaisePropertyChanged(() => ChangeClassTask);
        });

        /// <summary>
        /// The loading dialog stays up through the service call, re-sync and navigation, and is
        /// disposed only when the using block ends.
        /// </summary>
        private async Task ChangeClasses() {
            using (UserDialogs.Instance.Loading(T("changeclasspagemodel_loading_classsaving"))) {
                // Convert.ToInt32 turns a null Value into 0; a non-numeric Value throws a
                // FormatException.
                var classRooms = UserGroups
                    .Where(c => c.Selected)
                    .Select(c => Convert.ToInt32(c.Value))
                    .ToArray();

                if (IsTeacher && SelectedMainGroup != null) {
                    classRooms = classRooms.Concat(SelectedMainGroup.ClassIds.ToArray()).ToArray();
                }
                
                // Ids of 0 do not count: a selection of only "0" gives [0] and reaches the
                // validation alert instead of the service.
                if (classRooms.Any(c => c != 0)) {
                    var result = await this._accountService.AddClassesToUserAsync(classRooms);
                    if (result.IsSuccess) {
                        // Re-syncing first makes the CurrentUser passed to Close reflect the newly
                        // saved classes.
                        await this._workContext.ReSyncCurrentUser(false);
                        if (ToProfilePage) {
                            await _navigationService.Close(this, this._workContext.CurrentUser);
                        } else {
                            await _navigationService.Navigate<MainViewModel>();
                        }
                        
                    } else {
                        // The service's failure description is shown and the page stays open.
                        await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                    }
                }
                else {
                    await UserDialogs.Instance.AlertAsync("En az bir sınıf ve/veya branş seçmeniz gerekmektedir.", null, "Tamam");
                }
            }
        }
    }
}
