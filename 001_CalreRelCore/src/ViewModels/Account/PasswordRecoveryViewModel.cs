/*
 * Drives a password reset screen. Prepare copies the email and reset code from the incoming
 * PasswordResetModel, and the view binds Password and ConfirmPassword. ResetPasswordCommand checks
 * that both passwords are filled and equal before starting ResetPassword as an MvxNotifyTask.
 * ResetPassword builds a fresh PasswordResetModel from the four bound properties and sends it
 * through IAccountService. On a success status it shows an alert and calls NavigateToFirstPage;
 * otherwise it shows a failure alert and stays on the screen.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.ViewModels;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public class PasswordRecoveryViewModel : BaseViewModel<PasswordResetModel>
    {
        #region Fields
        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private string _email;
        private string _code;
        private string _password;
        private string _confirmPassword;
        private MvxNotifyTask _resetPasswordTask;
        #endregion

        public PasswordRecoveryViewModel(IMvxNavigationService navigationService, IAccountService accountService)
        {
            _navigationService = navigationService;
            _accountService = accountService;
        }

        #region Prepare
        /// <summary>
        /// Runs with the navigation parameter before Initialize and reads Code and Email straight
        /// from it, so the model must not be null. Assigning through the properties raises change
        /// notifications for any bound view.
        /// </summary>
        public override void Prepare(PasswordResetModel passwordResetModel)
        {
            Code = passwordResetModel.Code;
            Email = passwordResetModel.Email;
        }
        #endregion

        #region Property
        public string Email
        {
            get => _email;
            set
            {
                // Ordinal comparison, so a value that differs only in letter case still counts as
                // a change and notifies.
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }
        public string Code
        {
            get => _code;
            set
            {
                if (string.Equals(_code, value, StringComparison.Ordinal))
                    return;
                _code = value;
                RaisePropertyChanged(() => Code);
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;
                _password = value;
                RaisePropertyChanged(() => Password);
                RaisePropertyChanged(() => Password);
            }
        }
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal))
                    return;
                _confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }
        #endregion

        #region Initialize
        public override Task Initialize()
        {
            return Task.FromResult(0);
        }
        #endregion

        #region Task
        /// <summary>
        /// Bindable handle on the latest reset attempt; each valid run of the command replaces it.
        /// </summary>
        public MvxNotifyTask ResetPasswordTask
        {
            get => _resetPasswordTask;
            private set
            {
                if (Equals(_resetPasswordTask, value))
                    return;
                _resetPasswordTask = value;
                RaisePropertyChanged(() => ResetPasswordTask);
            }
        }
        #endregion

        #region ResetPassword
        public ICommand ResetPasswordCommand => new Command(async () =>
        {
            // Rejects a null or empty field and any mismatch using ordinal string equality. For
            // example, "abc" and "Abc" differ, so the alert shows and no request is sent.
            if ( string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword) || Password != ConfirmPassword)
            {
                UserDialogs.Instance.Alert("Parolalar uyuşmuyor");
                return;
            }

            // Create starts ResetPassword at once and wraps it, so the view can observe its
            // completion and faults through ResetPasswordTask.
            ResetPasswordTask = MvxNotifyTask.Create(ResetPassword);
            await RaisePropertyChanged(() => ResetPasswordTask);
        });

        private async Task ResetPassword()
        {
            // The loading dialog is disposed only when the using block ends, so it stays up while
            // the result alerts are awaited and during navigation.
            using (UserDialogs.Instance.Loading("Parola güncelleniyor"))
            {
                PasswordResetModel passwordResetModel = new PasswordResetModel
                {
                    Code = Code,
                    Password = Password,
                    ConfirmPassword = ConfirmPassword,
                    Email = Email
                };

                var response = await _accountService.ResetPasswordAsync(passwordResetModel);

                // Only the HTTP status decides the outcome; the response body is not read.
                if (response.IsSuccessStatusCode)
                {
                    await UserDialogs.Instance.AlertAsync("Parolanız başarıyla değiştirlmiştir.", null, "Tamam");

                    await _navigationService.NavigateToFirstPage();
                    return;
                }

                // Reached for any non-success status; the entered values are kept so the user can
                // try again.
                await UserDialogs.Instance.AlertAsync("Parola değiştirme işlemi başarısız!", null, "Tamam");
            }
        }
        #endregion

    }
}
