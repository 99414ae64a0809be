/*
 * Starts password recovery for an email and hands the email on to the code check step.
 * PasswordRecoveryRequestCommand rejects an empty email, then wraps PasswordRecoveryRequest in an
 * MvxNotifyTask kept in a bindable property. The request calls IAccountService under a loading
 * dialog. On success it navigates to PasswordRecoveryControlViewModel with a PasswordResetModel
 * holding only the email; on failure it shows a generic alert. PasswordRecoveryPageCommand opens
 * the same control view model directly, without passing a model.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public class PasswordRecoveryRequestViewModel : BaseViewModel
    {
        private IAccountService _accountService;
        private string _email;


        /// <summary>
        /// Holds the latest request task, which each run of the request command replaces.
        /// </summary>
        private MvxNotifyTask _passwordRecoverRequestTask;

        public PasswordRecoveryRequestViewModel(IMvxNavigationService navigationService,
            IAccountService accountService)
        {
            _navigationService = navigationService;
            _accountService = accountService;
        }

        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;

                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }


        public MvxNotifyTask PasswordRecoverRequestTask
        {
            get => _passwordRecoverRequestTask;
            private set
            {
                // Equals here compares the task objects, so assigning the same instance raises
                // nothing.
                if (Equals(_passwordRecoverRequestTask, value))
                    return;
                _passwordRecoverRequestTask = value;
                RaisePropertyChanged(() => PasswordRecoverRequestTask);
            }
        }


        public ICommand PasswordRecoveryRequestCommand => new Command(async () =>
        {
            // Only a null or empty email is rejected; its format is not checked.
            if (string.IsNullOrEmpty(Email))
            {
                UserDialogs.Instance.Alert(T("passwordrecoveryrequestpagemodel_alert_emailisnotvalid"));
                return;
            }

            // MvxNotifyTask starts the request and holds any exception in the task object instead
            // of throwing it into the command.
            PasswordRecoverRequestTask = MvxNotifyTask.Create(PasswordRecoveryRequest);
            await RaisePropertyChanged(() => PasswordRecoverRequestTask);
        });

        public ICommand PasswordRecoveryPageCommand => new Command(async () =>
        {
            await _navigationService.Navigate<PasswordRecoveryControlViewModel>();
        });

        private async Task PasswordRecoveryRequest()
        {
            using (UserDialogs.Instance.Loading(T("passwordrecoveryrequestpagemodel_loading_passwordrecoveryrequesting")
            ))
            {
                var response = await _accountService.PasswordRecoveryRequestAsync(Email);
                // Only the HTTP status decides success; the response body is not read.
                if (response.IsSuccessStatusCode)
                {
                    // Code is left unset here because the next screen collects it.
                    var passwordResetModel = new PasswordResetModel
                    {
                        Email = Email
                    };
                    await _navigationService.Navigate<PasswordRecoveryControlViewModel, PasswordResetModel>(
                        passwordResetModel);
                }
                else
                {
                    // Every failure status gets the same generic alert text.
                    await UserDialogs.Instance.AlertAsync(T("common_alert"), null, "Tamam");
                }
            }
        }
    }
}
