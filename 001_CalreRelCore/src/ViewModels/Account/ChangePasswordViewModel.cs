/*
 * Collects the old password, a new password and its confirmation from bound properties, and sends
 * them to the account service to change the password. ChangePasswordCommand first checks that the
 * new password and its confirmation are filled in and identical. If they are not, it shows an
 * alert and stops. If they are, it starts ChangePassword inside an MvxNotifyTask so the view can
 * bind to its progress. ChangePassword shows a loading dialog during the service call and then
 * shows the service's Description in an alert, whether or not the call succeeded.
 */
using System.Windows.Input;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using Acr.UserDialogs;
using CalreRel.Core.Models.Account;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace CalreRel.Core.ViewModels.Account
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        /// <summary>
        /// _navigationService is not declared here; the constructor assigns it as a field inherited
        /// from BaseViewModel.
        /// </summary>
        private IAccountService _accountService;
        private string _confirmPassword;
        private string _oldPassword;
        private string _password;


        #region Constructor
        public ChangePasswordViewModel(IMvxNavigationService navigationService, IAccountService accountService)
        {
            this._navigationService = navigationService;
            this._accountService = accountService;
        }

        #endregion

        #region Property

        public string Password
        {
            get { return _password; }
            set
            {
                // An ordinal comparison skips SetProperty when the text is unchanged, so no
                // PropertyChanged is raised for an identical value.
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _password, value);
            }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _confirmPassword, value);
            }
        }

        public string OldPassword
        {
            get { return _oldPassword; }
            set
            {
                if (string.Equals(_oldPassword, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _oldPassword, value);
            }
        }


        #endregion

        #region Notify Task
        private MvxNotifyTask _changePasswordTask;
        /// <summary>
        /// The private setter raises PropertyChanged only when a different task instance is
        /// assigned, and each ChangePasswordCommand run assigns a new instance.
        /// </summary>
        public MvxNotifyTask ChangePasswordTask
        {
            get { return _changePasswordTask; }
            private set
            {
                if (Equals(_changePasswordTask, value))
                    return;

                _changePasswordTask = value;
                RaisePropertyChanged(() => ChangePasswordTask);
            }
        }
        #endregion

        #region Command



        public ICommand CloseCommand
        {
            get
            {
                // The getter builds a new Command on every read, so a binding gets a fresh
                // instance each time it reads the property.
                return new Command(async () =>
                {
                    await _navigationService.Close(this);
                });
            }
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Only the new password and its confirmation are checked. OldPassword is
                    // passed through unchecked. For example, "abc" and "abd" fail the comparison,
                    // and "abc" with an empty confirmation fails the empty check.
                    if (string.IsNullOrEmpty(Password) ||
                        string.IsNullOrEmpty(ConfirmPassword) ||
                        this.Password != this.ConfirmPassword)
                    {
                        UserDialogs.Instance.Alert(T("changepasswordpagemodel_alert_passwordnotmatch"));
                        return;
                    }
                    // MvxNotifyTask.Create starts ChangePassword immediately and wraps it, so the
                    // command's lambda does not wait for the service call itself.
                    ChangePasswordTask = MvxNotifyTask.Create(ChangePassword);
                    await RaisePropertyChanged(() => ChangePasswordTask);
                });
            }
        }

        private async Task ChangePassword()
        {
            // Disposing the loading dialog at the end of the using block hides it after the result
            // alert has been awaited, so the spinner stays visible behind that alert.
            using (var dialog = UserDialogs.Instance.Loading(T("changepasswordpagemodel_loading_passwordchanging")))
            {
                var changePasswordModel = new PasswordResetModel()
                {
                    OldPassword = this.OldPassword,
                    Password = this.Password,
                    ConfirmPassword = this.ConfirmPassword
                };
                // The model carries all three fields, including ConfirmPassword, which is already
                // known to equal Password at this point.
                var result = await _accountService.ChangePasswordAsync(changePasswordModel);
                if (result.IsSuccess)
                {
                    await UserDialogs.Instance.AlertAsync(result.Description, okText: "Tamam");
                }
                else
                    await UserDialogs.Instance.AlertAsync(result.Description, okText: "Tamam");
            }
        }

        #endregion
    }
}
