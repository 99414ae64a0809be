using System.Windows.Input;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace CalreRel.Core.ViewModels.Account
{
    /// <summary>
    /// Navigation passes a CurrentUser to this view model and gets a bool back when it closes.
    /// Closing returns true after a successful save and false when the user cancels.
    /// </summary>
    public class EditProfileViewModel : BaseViewModel<CurrentUser, bool>
    {
        private IAccountService _accountService;
        private string _email;
        private string _firstName;
        private string _lastName;
        private SelectListItem _selectedUserGroup;
        private ObservableCollection<SelectListItem> _userGroups;


        #region Constructor
        /// <summary>
        /// _navigationService and _workContext are fields inherited from BaseViewModel; the
        /// constructor only assigns them.
        /// </summary>
        public EditProfileViewModel(IMvxNavigationService navigationService,
            IAccountService accountService,
            IWorkContext workContext)
        {
            this._navigationService = navigationService;
            this._accountService = accountService;
            this._workContext = workContext;
        }

        /// <summary>
        /// The three form fields are filled from _workContext.CurrentUser, not from the currentUser
        /// argument, so the form shows whatever the work context holds at navigation time.
        /// </summary>
        public override void Prepare(CurrentUser currentUser)
        {
            Email = _workContext.CurrentUser.Email;
            FirstName = _workContext.CurrentUser.FirstName;
            LastName = _workContext.CurrentUser.LastName;
        }

        #endregion

        #region Property

        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _email, value);
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _firstName, value);
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _lastName, value);
            }
        }

        /// <summary>
        /// No shown code fills UserGroups or reads SelectedUserGroup; they are plain bindable
        /// properties with the same change check as the text fields.
        /// </summary>
        public SelectListItem SelectedUserGroup
        {
            get { return _selectedUserGroup; }
            set
            {
                if (Equals(_selectedUserGroup, value))
                    return;

                SetProperty(ref _selectedUserGroup, value);
            }
        }

        public ObservableCollection<SelectListItem> UserGroups
        {
            get { return _userGroups; }
            set
            {
                if (Equals(_userGroups, value))
                    return;

                SetProperty(ref _userGroups, value);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Initialize does no loading work and returns an already completed task.
        /// </summary>
        public override Task Initialize()
        {
            return Task.FromResult(0);
        }
        #endregion

        #region NotifyTask

        private MvxNotifyTask _loadInitialDataTask;
        /// <summary>
        /// Assigning this private setter raises PropertyChanged for a new instance only, the same
        /// rule ChangePasswordTask uses in the change-password view model.
        /// </summary>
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

        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Passing false gives the caller a false result, meaning the profile was not
                    // saved.
                    await _navigationService.Close(this, false);
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SaveProfile();
                });
            }
        }

        /// <summary>
        /// Validation, the service call and the result alerts all happen inside the loading
        /// dialog's using block, so the spinner covers the whole save.
        /// </summary>
        private async Task SaveProfile()
        {
            using (var dialog = UserDialogs.Instance.Loading(T("editprofilepagemodel_loading_profilesaving")))
            {
                // Every failed check adds its own error, so an empty Email together with an empty
                // FirstName adds two errors. IsSuccess then decides whether the service is called.
                var checkProperty = new ResultStatus();
                if (string.IsNullOrEmpty(Email))
                {
                    checkProperty.AddError(T("editprofilepagemodel_alert_emailisnull"));
                }

                // One combined message covers either name being empty, so a missing FirstName and
                // a missing LastName add the same single error.
                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                {
                    checkProperty.AddError(T("editprofilepagemodel_alert_firstnameorlatstnameisnull"));
                }

                if (checkProperty.IsSuccess)
                {
                    // Only FirstName and LastName go into the model. Email is checked for presence
                    // above but is not sent to EditProfile.
                    var registerModel = new RegisterModel()
                    {
                        FirstName = FirstName,
                        LastName = LastName,
                    };

                    var result = await _accountService.EditProfile(registerModel);
                    if (result.IsSuccess)
                    {
                        // Closing with true completes the caller's awaited navigation result
                        // before the success alert appears. The alert is therefore shown after
                        // this view has been dismissed.
                        await _navigationService.Close(this, true);
                        await UserDialogs.Instance.AlertAsync(result.Description, okText: "Tamam");
                    }
                    else
                        await UserDialogs.Instance.AlertAsync(result.Description, okText: "Tamam");
                }
                else
                    await UserDialogs.Instance.AlertAsync(checkProperty.Description, okText: "Tamam");
            }
        }

        #endregion
    }
}
