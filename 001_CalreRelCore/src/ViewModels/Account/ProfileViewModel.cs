/*
 * Backs a profile screen: it exposes the signed-in user and their role names for binding, and it
 * offers commands for settings, profile editing, resync, class change, password change and account
 * deletion. The current user is read from the shared work context, and each command that can
 * change it copies the updated user back into CurrentUser. Navigation results decide whether a
 * refresh happens. Dialogs come from UserDialogs.
 */
using System;
using MvvmCross.Navigation;
using CalreRel.Core.AppContext;
using Acr.UserDialogs;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.About;
using CalreRel.Core.Helpers;

namespace CalreRel.Core.ViewModels.Account
{
    public class ProfileViewModel : BaseViewModel
    {
        private IAccountService _accountService;


        public ProfileViewModel(IMvxNavigationService navigationService
                                                       , IWorkContext workContext
                                                       , IAccountService accountService
                                                     )
        {
            _navigationService = navigationService;
            _workContext = workContext;
            _accountService = accountService;
        }

        /// <summary>
        /// The setter raises a change notification only when object.Equals reports a different
        /// value, so assigning the same instance again does nothing.
        /// </summary>
        CurrentUser _currentUser;
        public CurrentUser CurrentUser
        {
            get => _currentUser;
            set
            {
                if (object.Equals(_currentUser, value)) return;
                _currentUser = value;
                RaisePropertyChanged(() => CurrentUser);
            }
        }

        string _roleNames;
        public string RoleNames
        {
            get => _roleNames;
            set
            {
                if (object.Equals(_roleNames, value)) return;
                _roleNames = value;
                RaisePropertyChanged(() => RoleNames);
            }
        }

        /// <summary>
        /// Each time a command property is read, a new Command instance is built.
        /// </summary>
        public ICommand EditSettingCommand => new Command(async () => {
                await _navigationService.Navigate<SettingsViewModel>();
            });

        public ICommand EditProfileCommand => new Command(async () => {

                // A false result from the edit page means nothing was saved, so the resync and the
                // reassignment below are skipped.
                if (!await _navigationService.Navigate<EditProfileViewModel, CurrentUser, bool>(_workContext.CurrentUser))
                    return;

                // The work context is resynced first, so that the user copied into CurrentUser is
                // the refreshed one.
                await _workContext.ReSyncCurrentUser(false);

                CurrentUser = _workContext.CurrentUser;
            });

        public ICommand ReSyncProfileCommand => new Command(async () => {

                // The loading dialog is disposed when the using block ends, which happens after
                // the confirmation alert has been dismissed.
                using (UserDialogs.Instance.Loading("Profiliniz senkronize ediliyor"))
                {
                    await _workContext.ReSyncCurrentUser(false);
                    CurrentUser = _workContext?.CurrentUser;
                    await UserDialogs.Instance.AlertAsync("Profiliniz senkronize edilmiştir.", null, "Tamam");
                }
            });

        public ICommand ChangeClassCommand => new Command(async () => {

                // The class-change page is opened with true and returns a user; a null result
                // leaves CurrentUser unchanged.
                var changedClassUser = await _navigationService.Navigate<ChangeClassViewModel, bool, CurrentUser>(true);

                if (changedClassUser != null)
                {
                    CurrentUser = changedClassUser;
                }
            });

        /// <summary>
        /// Both properties are filled from the work context, and the method then completes
        /// synchronously.
        /// </summary>
        public override Task Initialize()
        {
            CurrentUser = _workContext?.CurrentUser;
            RoleNames = _workContext?.CurrentUser.GetRoleNames();

            return Task.FromResult(0);
        }

        public ICommand ChangePasswordAsyncCommand => new Command(async () => {

                // Only internal users can reach the password-change page; other users get an alert
                // instead.
                if (_workContext.CurrentUser.IsInternalUser)
                    await _navigationService.Navigate<ChangePasswordViewModel>();
                else
                    await UserDialogs.Instance.AlertAsync(T("parofilepage_alert_paswordcannotchange"), null, "Tamam");

            });

        public ICommand DeleteAccountCommand => new Command(async () => {

                // If the user cancels the confirmation, the method returns before any delete
                // request is made.
                if (!await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                {
                    Title = "İçeriklere erişim hakkınız kaybolacaktır.",
                    Message = "Hesabınızı kaldırmak istediğinize emin misiniz?",
                    OkText = T("common_yes"),
                    CancelText = T("common_no"),
                }))
                    return;

                var delres = await _accountService.DeleteAccount();

                // The service's description is shown whether the deletion succeeded or not, but
                // sign-out happens only on success.
                await UserDialogs.Instance.AlertAsync(delres.Description, null, "Tamam");

                if (delres.IsSuccess)
                {
                    await _workContext.SignOutAsync(true);

                }

            });
    }
}
