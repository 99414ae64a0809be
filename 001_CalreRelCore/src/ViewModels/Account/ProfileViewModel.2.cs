/*
 * Shows the signed-in user's profile and offers commands to edit it, resync it, change class,
 * change password and open settings. Initialize copies the user from the shared work context and
 * works out whether class changes are allowed. The commands reach other screens through the
 * navigation service. After an edit, resync or class change they write the returned or refreshed
 * user back into CurrentUser, so the bound view updates.
 */
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.ViewModels.About;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public class ProfileViewModel : BaseViewModel
    {
        #region Constructors

        public ProfileViewModel(IMvxNavigationService navigationService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _workContext = workContext;
        }

        #endregion

        #region Props

        private CurrentUser _currentUser;

        public CurrentUser CurrentUser
        {
            get { return _currentUser; }
            set
            {
                // The static Equals treats two nulls as equal and otherwise calls the value's own
                // Equals, so assigning the same user again raises no change notification.
                if (Equals(_currentUser, value))
                {
                    return;
                }

                _currentUser = value;
                RaisePropertyChanged(() => CurrentUser);
            }
        }

        private bool _canChangeClass;

        public bool CanChangeClass
        {
            get { return _canChangeClass; }
            set
            {
                if (_canChangeClass == value)
                {
                    return;
                }

                _canChangeClass = value;
                RaisePropertyChanged(() => CanChangeClass);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of a command property builds a new Command instance; nothing is cached.
        /// </summary>
        public ICommand EditSettingCommand
        {
            get
            {
                return new Command(async () => await _navigationService.Navigate<SettingsViewModel>());
            }
        }

        public ICommand EditProfileCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The edit screen receives the current user and returns a bool that tells
                    // whether anything was changed.
                    var change = await _navigationService.Navigate<EditProfileViewModel, CurrentUser, bool>(_workContext.CurrentUser);
                    if (!change)
                        return;


                    // The server copy is refreshed only after a confirmed edit, and CurrentUser is
                    // then reassigned from the context so the view picks up the new data.
                    await _workContext.ReSyncCurrentUser();
                    CurrentUser = _workContext.CurrentUser;
                });
            }
        }

        public ICommand ReSyncProfileCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The loading indicator stays up until the using block ends, which is after
                    // the resync and the alert have both finished.
                    using (UserDialogs.Instance.Loading("Profiliniz senkronize ediliyor"))
                    {
                        await _workContext.ReSyncCurrentUser();
                        CurrentUser = _workContext?.CurrentUser;
                        await UserDialogs.Instance.AlertAsync("Profiliniz senkronize edilmiştir.", null, "Tamam");
                    }
                });
            }
        }

        public ICommand ChangeClassCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (CanChangeClass)
                    {
                        // The class screen is opened with true and returns the updated user; a
                        // null result means no change, so the current user is kept.
                        var student = await _navigationService.Navigate<ChangeClassViewModel, bool, CurrentUser>(true);

                        if (student != null)
                        {
                            CurrentUser = student;
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast("Sınıf değiştiremezsiniz!");
                    }
                });
            }
        }


        #endregion

        #region Methods

        public override Task Initialize()
        {
            CurrentUser = _workContext?.CurrentUser;
            // Class changes are blocked only for teachers who are not admins. A student gets true,
            // a non-admin teacher gets false, and an admin teacher gets true.
            CanChangeClass = !CurrentUser.IsUserHasAnyOfRole(ProjectRoles.Teacher) || CurrentUser.IsAdmin;

            return Task.FromResult(0);
        }

        public ICommand ChangePasswordAsyncCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Only internal users may open the password screen; all other users get an
                    // alert instead.
                    if (_workContext.CurrentUser.IsInternalUser)
                    {
                        await _navigationService.Navigate<ChangePasswordViewModel>();
                    }

                    else
                    {
                        await UserDialogs.Instance.AlertAsync(T("parofilepage_alert_paswordcannotchange"), null, "Tamam");
                    }
                });
            }
        }

        #endregion
    }
}
