/*
 * Completes a password reset: navigation supplies a model holding the email and code, the user
 * types a password twice, and a command checks both entries before sending all four values to the
 * account service. The request runs inside a notify task exposed through ResetPasswordTask. A
 * success status code shows an alert and returns to the first page, and any other status shows a
 * failure alert.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
	public class PasswordRecoveryViewModel : MvxViewModel<PasswordResetModel>
	{
		/// <summary>
		/// Lazy, so the navigation service is resolved only when Value is first read, which here
		/// happens only after a successful reset.
		/// </summary>
		private readonly Lazy<IMvxNavigationService> _navigationService;
		private readonly IAccountService _accountService;

		private string _email;
		private string _code;
		private string _password;
		private string _confirmPassword;
		private MvxNotifyTask _resetPasswordTask;

		public PasswordRecoveryViewModel(Lazy<IMvxNavigationService> navigationService,
			IAccountService accountService)
		{
			_navigationService = navigationService;
			_accountService = accountService;
		}

		/// <summary>
		/// Copies Code and Email from the navigation parameter so that ResetPassword can send them
		/// back unchanged; a null parameter throws here.
		/// </summary>
		public override void Prepare(PasswordResetModel passwordResetModel)
		{
			Code = passwordResetModel.Code;
			Email = passwordResetModel.Email;
		}

		#region Properties

		public string Email
		{
			get => _email;
			set
			{
				// An ordinal match returns early, so setting the same text twice raises only one
				// change notification.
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

		public override Task Initialize()
		{
			return Task.FromResult(0);
		}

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

		public ICommand ResetPasswordCommand
		{
			get
			{
				return new Command
					(async () =>
						{
							// Empty or differing entries stop here with an alert, so "abc" against
							// "abd" sends nothing to the service.
							if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword) || Password != ConfirmPassword)
							{
								UserDialogs.Instance.Alert("Parolalar uyuşmuyor");
								return;
							}
							// MvxNotifyTask.Create starts ResetPassword and records any fault on
							// the notify task instead of throwing it into the command.
							ResetPasswordTask = MvxNotifyTask.Create(ResetPassword);
							await RaisePropertyChanged(() => ResetPasswordTask);

						});
			}
		}

		private async Task ResetPassword()
		{
			// Disposing the loading dialog at the end of the using block hides it on every path,
			// including after navigation or an exception.
			using (UserDialogs.Instance.Loading("Parola güncelleniyor"))
			{
				var passwordResetModel = new PasswordResetModel
				{
					Code = Code,
					Password = Password,
					ConfirmPassword = ConfirmPassword,
					Email = Email
				};

				var result = await _accountService.ResetPasswordAsync(passwordResetModel);

				// Only the HTTP status is checked; the response body is not read.
				if (result.IsSuccessStatusCode)
				{
					await UserDialogs.Instance.AlertAsync("Parolanız başarıyla değiştirlmiştir.");
					await _navigationService.Value.NavigateToFirstPage();
				}
				else
					await UserDialogs.Instance.AlertAsync("Parola değiştirme işlemi başarısız!");
			}
		}


	}
}
