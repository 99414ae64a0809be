/*
 * A view model for a screen that adds a classroom. Initialize starts loading the app classes in
 * the background, and picking a class reloads its branches from the school service. AddClassRoom
 * builds a ClassRoomModel from the current selections, the entered name and the current user's
 * school, then sends it to the service. On success the screen closes with true; on failure it
 * shows the service's message. CloseCommand closes the screen with false.
 */
using Acr.UserDialogs;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.SchoolManagement;

using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.SchoolManagement
{
    /// <summary>
    /// The bool parameter is ignored. The bool result is true only after a classroom has been added
    /// successfully.
    /// </summary>
    public class AddClassRoomViewModel : BaseViewModel<bool, bool>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly AppContext.IWorkContext _workContext;
        private readonly ISchoolManageService _schoolManageService;

        public AddClassRoomViewModel(IMvxNavigationService navigationService, AppContext.IWorkContext workContext, ISchoolManageService schoolManageService)
        {
            _navigationService = navigationService;
            _workContext = workContext;
            _schoolManageService = schoolManageService;
        }

        public override void Prepare(bool parameter)
        {
        }

        #region Properties

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Returns early when the text is unchanged under ordinal comparison, so identical
                // input raises no change notification.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _name, value);
            }
        }

        private ObservableCollection<SelectListItem> _appClasses;
        public ObservableCollection<SelectListItem> AppClasses
        {
            get { return _appClasses; }
            set
            {
                if (Equals(_appClasses, value))
                    return;
                SetProperty(ref _appClasses, value);
            }
        }

        private SelectListItem _selectedAppClass;
        public SelectListItem SelectedAppClass
        {
            get { return _selectedAppClass; }
            set
            {
                if (Equals(_selectedAppClass, value))
                    return;
                SetProperty(ref _selectedAppClass, value);
                 // Each new class selection starts a branch reload. The call is not awaited, so
                 // the setter returns before Branches is replaced.
                 GetBranches();
            }
        }
        /// <summary>
        /// Replaces the whole Branches collection with the service's list for the selected class's
        /// IntValue.
        /// </summary>
        private async Task GetBranches()
        {
           Branches = await _schoolManageService.GetBranches(SelectedAppClass.IntValue);
        }
        private ObservableCollection<SelectListItem> _branches;
        public ObservableCollection<SelectListItem> Branches
        {
            get { return _branches; }
            set
            {
                if (Equals(_branches, value))
                    return;
                SetProperty(ref _branches, value);
            }
        }
        private SelectListItem _selectedBranch;
        public SelectListItem SelectedBranch
        {
            get { return _selectedBranch; }
            set
            {
                if (Equals(_selectedBranch, value))
                    return;
                SetProperty(ref _selectedBranch, value);
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Returns a completed task at once. The load runs inside an MvxNotifyTask, so the view can
        /// bind to its running, completed or faulted state.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            return Task.FromResult(0);
        }
        #endregion

        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                // A new Command is created each time the property is read.
                return new Command(async () =>
                {
                    // Closing with false tells the caller that no classroom was added.
                    await _navigationService.Close(this, false);
                });
            }
        }

        #endregion

        #region Task

        private MvxNotifyTask _loadInitialDataTask;
        public MvxNotifyTask LoadInitialDataTask
        {
            get { return _loadInitialDataTask; }
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                    return;
                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }
        #endregion
        /// <summary>
        /// Fills only the class list. Branches stays empty until a class is selected.
        /// </summary>
        private async Task LoadInitialData()
        {
            AppClasses = await _schoolManageService.GetAppClasses();
        }

        public ICommand AddClassRoomCommand
        {
            get
            {
                return new Command(async ()
                    =>
                {
                    await AddClassRoom();
                });
            }
        }

        private async Task AddClassRoom()
        {
            // The loading indicator is shown for the whole method, including the awaited alerts,
            // and is disposed when the using block ends.
            using (UserDialogs.Instance.Loading("Sınıf Ekleniyor"))
            {
                // A class selection is the only input checked here. Name and branch may be empty.
                if (SelectedAppClass != null)
                {
                    // With no branch selected, a null Value fails to parse, so branch keeps the
                    // enum's default value. Both member names and numeric strings such as "2" are
                    // accepted.
                    Enum.TryParse(SelectedBranch?.Value, out ClassRoomBranch branch);
                    // SchoolId falls back to 0 when there is no work context or no current user.
                    var model = new ClassRoomModel
                    {
                        SchoolId = _workContext?.CurrentUser?.SchoolId ?? 0,
                        AppClassId = SelectedAppClass.IntValue,
                        Name = Name,
                        AppClassName = SelectedAppClass.Text,
                        Branch = branch
                    };
                    ResultStatus result = await _schoolManageService.AddClassRoom(model);
                    // On success the screen closes and returns true. Otherwise it stays open and
                    // shows the service's Description.
                    if (result.IsSuccess)
                    {
                        await _navigationService.Close(this, true);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                    }
                }
                else
                {
                    // Shown when no class is selected. Nothing is sent to the service in this
                    // case.
                    await UserDialogs.Instance.AlertAsync("Sınıf seçmeniz gerekmektedir.", null, "Tamam");
                }
            }
        }
        #region Events

        #endregion
    }
}
