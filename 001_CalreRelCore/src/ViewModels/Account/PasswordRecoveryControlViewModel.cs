/*
 * Checks a recovery code against an email and, when they match, moves on to the password reset
 * screen. Prepare copies the email from the incoming PasswordResetModel, and the user supplies the
 * code. PasswordRecoveryCommand rejects a missing field, then awaits PasswordRecoveryControl. That
 * method asks IAccountService to verify the pair while a loading dialog is shown. On success it
 * navigates to PasswordRecoveryViewModel with the same model; otherwise it shows a mismatch alert.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public class PasswordRecoveryControlViewModel : BaseViewModel<PasswordResetModel>
    {
        private IAccountService _accountService;
        private string _code;
        private string _email;


        public PasswordRecoveryControlViewModel(IMvxNavigationService navigationService,
            IAccountService accountService)
        {
            _navigationService = navigationService;
            _accountService = accountService;
        }

        /// <summary>
        /// Only Email is taken from the incoming model, so Code stays null until the user types
        /// one.
        /// </summary>
        public override void Prepare(PasswordResetModel passwordResetModel)
        {
            Email = passwordResetModel.Email;
        }

        public string Email
        {
            get => _email;
            set
            {
                // When the new text matches the old one character for character, the method
                // returns before SetProperty, so no change notification is raised.
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _email, value);
            }
        }

        public string Code
        {
            get => _code;
            set
            {
                if (string.Equals(_code, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _code, value);
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command around the same lambda.
        /// </summary>
        public ICommand PasswordRecoveryCommand => new Command(async () =>
        {
            // A null or empty value in either field stops here, before any service call.
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Code))
            {
                UserDialogs.Instance.Alert(T("passwordcontrolpagemodel_alert_emailorcodeisnull"));
            }
            else
            {
                // Exceptions from the service call or from navigation are caught here and shown by
                // their message, so they do not escape the async command lambda.
                try
                {
                    await PasswordRecoveryControl();
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.Alert(ex.Message);
                }
            }
        });

        private async Task PasswordRecoveryControl()
        {
            // The loading dialog closes when the using block ends, whether navigation finishes, an
            // alert is dismissed or an exception leaves the block.
            using (UserDialogs.Instance.Loading(T("passwordcontrolpagemodel_loading_codecontrolling")))
            {
                var passwordResetModel = new PasswordResetModel
                {
                    Email = Email,
                    Code = Code
                };
                var response = await _accountService.PasswordRecoveryControlAsync(passwordResetModel);
                // Only the HTTP status is checked; the response body is not read.
                if (response.IsSuccessStatusCode)
                {
                    // The model passed on carries both the email and the verified code.
                    await _navigationService.Navigate<PasswordRecoveryViewModel, PasswordResetModel>(passwordResetModel);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(T("passwordcontrolpagemodel_alert_emailandcodenotmatch"),
                        null, "Tamam");
                }
            }
        }
    }
}
