/*
 * Runs the login screen: email and password sign-in, a remembered-credentials prefill, and a role
 * choice that must come before registration or any Google, Facebook or Apple sign-in. MvvmCross
 * calls Prepare before Initialize, so an email passed in by navigation is later replaced when
 * LoadInitialData finds a remembered model. Each social path first registers the provider's user
 * with the account service. It then hands the result's ExtraData to DoSocialLogin, which goes
 * through the same DoLoginAsync call as the password path. A non-empty access token stores the
 * current user. Navigation then goes to the main view when the user has groups, otherwise to the
 * class-change view. SelectedProjectRole is the shared state: SelectProjectRole writes it, and the
 * register navigation and every social registration call read it.
 */
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services.Interfaces;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CalreRel.Core.Services;
using CalreRel.Core.Helpers;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    /// <summary>
    /// The generic LoginModel is the navigation parameter that Prepare receives.
    /// </summary>
    public class LoginViewModel : BaseViewModel<LoginModel>
    {
        #region Fields

        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Taken from the plugin's static instance rather than injected like the other services.
        /// </summary>
        private readonly IFacebookClient _facebookService;

        /// <summary>
        /// Wraps the initial load so that its running, failed and completed states can be bound to
        /// instead of awaited.
        /// </summary>
        private MvxNotifyTask _loadInitialDataTask;
        private string _email;
        private string _password;
        private bool _rememberMe;
        private string _projectRoleStr;
        /// <summary>
        /// Chosen through the action sheet in SelectProjectRole, and sent with the registration
        /// model and with each social registration request.
        /// </summary>
        private ProjectRoles _selectedProjectRole;

        #endregion

        #region Constructors

        public LoginViewModel(IMvxNavigationService navigationService,
            IAccountService accountService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
            _facebookService = CrossFacebookClient.Current;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies only the email. Password and remember-me come from saved settings in
        /// LoadInitialData, which runs afterwards and overwrites Email if a remembered model
        /// exists.
        /// </summary>
        public override void Prepare(LoginModel loginModel)
        {
            Email = loginModel.Email;
        }

        #endregion
        /// <summary>
        /// Reads the locally held setting. SolutionsPageCommand syncs settings before it does its
        /// own check.
        /// </summary>
        public bool ShowSolutionsEveryone => Settings.ShowSolutionsEveryone;

        /// <summary>
        /// Returns at once so the page can appear, while the load runs inside an MvxNotifyTask that
        /// exposes its state through LoadInitialDataTask.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(async () => await LoadInitialData());

            return Task.FromResult(0);
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value)) return;
                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        /// <summary>
        /// Runs synchronously despite returning a Task. It sets the defaults first (Student role,
        /// remember-me on) so they apply even when nothing was saved.
        /// </summary>
        Task LoadInitialData()
        {
            SelectedProjectRole = ProjectRoles.Student;
            RememberMe = true;

            var savedModel = Settings.RememberedLoginModel;
            // With no remembered model, the fields stay empty and the defaults stay in place.
            if (savedModel == null)
                return Task.CompletedTask;

            Email = savedModel.Email;
            Password = savedModel.Password;
            // A model saved by DoLogin always carries true here, because DoLogin stores it only
            // while RememberMe is on.
            RememberMe = savedModel.RememberMe;


            return Task.CompletedTask;
        }

        #region Members 
        public string Email
        {
            get => _email;
            set
            {
                // Ordinal comparison, so a change in letter case alone still counts as a change
                // and notifies.
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                base.SetProperty(ref _email, value);
            }
        }


        public string Password
        {
            get => _password;
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal)) return;
                base.SetProperty(ref _password, value);
            }
        }
        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                if (_rememberMe == value)
                    return;

                base.SetProperty(ref _rememberMe, value);
                // Both command properties build a new Command on every read, so raising these
                // makes bound controls fetch fresh instances.
                RaisePropertyChanged(() => ChangeRememberMeCommand);
                RaisePropertyChanged(() => RememberMeSwitchCommand);
            }
        }
        #endregion

        #region Commands

        public ICommand ChangeRememberMeCommand =>
            new Command(() => RememberMe = !RememberMe);


        /// <summary>
        /// Null or empty email or password shows an alert and skips the server call.
        /// Whitespace-only values still pass through to DoLogin.
        /// </summary>
        public ICommand LoginCommand =>
            new Command(async () =>
            {
                if (string.IsNullOrEmpty(Email) ||
                    string.IsNullOrEmpty(Password))
                {

                    UserDialogs.Instance.Alert(T("loginpagemodel_alert_nousernameorpassword"));
                    return;
                }

                await DoLogin();
            });

        public ICommand RegisterCommand => new Command(async () =>
        {
            // False when the sheet is dismissed or no role button is tapped, in which case no
            // navigation happens.
            bool sonmu = await SelectProjectRole();
            if (sonmu)
                await _navigationService.Navigate<RegisterViewModel, RegisterModel>(new RegisterModel { ProjectRole = SelectedProjectRole });
        });

        public ICommand SolutionsPageCommand => new Command(async () =>
        {
            // Resolved at call time from the IoC container. Settings are synced first so the check
            // below sees the refreshed value rather than the cached one.
            await Mvx.IoCProvider.Resolve<IMainService>().SyncAppSettings();

            if (AppContext.Settings.ShowSolutionsEveryone)
            {
                await _navigationService.Navigate<Solution.SolutionListViewModel>();
            }
            else
            {
                UserDialogs.Instance.Toast("Çözümleri görüntülemek için giriş yapmanız gerekmektedir.");
            }
        });

        public string ProjectRoleStr
        {
            get => _projectRoleStr;
            set
            {
                if (string.Equals(_projectRoleStr, value, StringComparison.Ordinal))
                    return;
                _projectRoleStr = value;
                RaisePropertyChanged(() => ProjectRoleStr);
            }
        }

        public ICommand RememberMeSwitchCommand =>
            new Command(() => RememberMe = !RememberMe);

        public ProjectRoles SelectedProjectRole
        {
            get => _selectedProjectRole;
            set
            {
                if (_selectedProjectRole == value) return;
                SetProperty(ref _selectedProjectRole, value);
                // Any role other than Student maps to the teacher text. For example, setting
                // Teacher gives "Öğretmenim".
                ProjectRoleStr = SelectedProjectRole == ProjectRoles.Student ? "Öğrenciyim" : "Öğretmenim";
            }
        }
        /// <summary>
        /// Typed as the Xamarin.Forms Command and discards the returned bool, so a cancelled choice
        /// leaves the previous role unchanged.
        /// </summary>
        public Xamarin.Forms.Command SelectProjectRoleCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SelectProjectRole();
                });
            }
        }
        public async Task<bool> SelectProjectRole()
        {
            var choices = new string[]
            {
                "Öğretmenim",
                "Öğrenciyim"
            };

            // The sheet returns the tapped button's text, or a cancel or empty value when no role
            // is picked.
            var action = await UserDialogs.Instance.ActionSheetAsync("Kullanıcı Tipini Seçiniz", "", "İptal", null, choices);

            // Only the two role labels count as a choice. For example, "Öğretmenim" becomes
            // Teacher and returns true, while anything else shows a toast and returns false.
            if (choices.Contains(action))
            {
                SelectedProjectRole = action == "Öğretmenim" ? ProjectRoles.Teacher : ProjectRoles.Student;
                return true;
            }
            else
            {
                UserDialogs.Instance.Toast("Kullanıcı Tipi Seçilmedi!");
                return false;
            }
        }

        public ICommand PasswordRecoveryRequestPageCommand => new Command(async () =>
        {
            await _navigationService.Navigate<PasswordRecoveryRequestViewModel>();
        });
        #endregion

        private async Task DoLogin()
        {
            try
            {
                // The loading dialog is disposed when the using block is left, including on an
                // exception, so it is already closed when the catch shows its toast.
                using (var dlg = UserDialogs.Instance.Loading(T("loginpagemodel_loading_dologin"), null, null, true))
                {
                    var loginModel = new LoginModel
                    {
                        Email = Email,
                        Password = Password,
                        RememberMe = RememberMe
                    };
                    // Written before the server call, so the stored credentials are updated
                    // whatever the login result. Turning remember-me off clears them.
                    Settings.RememberedLoginModel = RememberMe ? loginModel : null;

                    var loginResult = await _accountService.DoLoginAsync(loginModel);

                    // Success is judged only by a non-empty access_token. Otherwise the result's
                    // error text is shown.
                    if (!string.IsNullOrEmpty(loginResult.access_token))
                    {
                        // Passes true here, while the social path passes false.
                        _workContext.SaveCurrentUser(loginResult, true);

                        // A null or empty UserGroups list sends the user to choose a class instead
                        // of the main view.
                        if (_workContext.CurrentUser.UserGroups?.Any() == true)
                        {
                            await _navigationService.Navigate<Main.MainViewModel, bool>(true);
                        }
                        else
                        {
                            await _navigationService.Navigate<ChangeClassViewModel>();
                        }

                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_loginerror", loginResult.error),
                            okText: "Tamam");
                    }
                }

            }
            catch (Exception ex)
            {
                ex.Log();
                UserDialogs.Instance.Toast("Giriş Başarısız.");
            }
        }

        /// <summary>
        /// Converts whatever the registration returned into a LoginModel by serialising it to JSON
        /// and reading it back, so properties are matched by name. There is no loading dialog here
        /// because the callers already show one, and exceptions are only logged.
        /// </summary>
        private async Task DoSocialLogin(object res)
        {
            try
            {
                var jsonConvertor = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                var json = jsonConvertor.SerializeObject(res);
                var loginModel = jsonConvertor.DeserializeObject<LoginModel>(json);

                loginModel.SocialAccount = true;
                // Social accounts have no typed password, so a fresh random GUID string fills the
                // field on every call.
                loginModel.Password = Guid.NewGuid().ToString();
                var loginResult = await _accountService.DoLoginAsync(loginModel);
                if (!string.IsNullOrEmpty(loginResult.access_token))
                {
                    _workContext.SaveCurrentUser(loginResult, false);

                    if (_workContext.CurrentUser.UserGroups?.Any() == true)
                    {
                        // ContinueWith finishes whether or not navigation succeeded, so awaiting
                        // it waits for navigation to end without rethrowing a navigation
                        // exception.
                        await _navigationService.Navigate<Main.MainViewModel, bool>(true).ContinueWith(r => Task.CompletedTask);

                    }
                    else
                    {
                        await _navigationService.Navigate<ChangeClassViewModel>().ContinueWith(r => Task.CompletedTask);
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_loginerror", loginResult.error)).ContinueWith(r => Task.CompletedTask);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        #region GoogleLogin
        /// <summary>
        /// The role must be picked first, because the registration in OnLoginCompleted reads
        /// SelectedProjectRole.
        /// </summary>
        public ICommand GoogleLoginCommand => new Command(async () =>
        {
            if (await SelectProjectRole())
            {
                await LoginGoogleAsync();
            }
        });

        /// <summary>
        /// Reads the plugin's static instance on each access rather than keeping a reference.
        /// </summary>
        private IGoogleClientManager _googleClientManager => CrossGoogleClient.Current;

        public async Task LoginGoogleAsync()
        {
            // Subscribed before LoginAsync so that the result event reaches OnLoginCompleted. The
            // handler removes itself after it has processed a result.
            _googleClientManager.OnLogin += OnLoginCompleted;
            try
            {
                await _googleClientManager.LoginAsync();
            }
            catch (GoogleClientSignInNetworkErrorException)
            {
                // Each specific sign-in exception gets the same denial alert. Only the base-type
                // catch below adds the exception message.
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientSignInCanceledErrorException)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientSignInInvalidAccountErrorException)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientSignInInternalErrorException)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientNotInitializedErrorException)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientBaseException googleEx)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied") + googleEx.Message, null, "Tamam");
            }
        }

        /// <summary>
        /// Receives the login outcome as an event, so it is async void. A completed login registers
        /// the Google user with the user data, the plugin's current access token and the chosen
        /// role.
        /// </summary>
        private async void OnLoginCompleted(object sender, GoogleClientResultEventArgs<GoogleUser> loginEventArgs)
        {
            switch (loginEventArgs.Status)
            {
                case GoogleActionStatus.Completed:
                    using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                    {
                        var _result = await _accountService.RegisterGoogleUser(loginEventArgs.Data, Plugin.GoogleClient.CrossGoogleClient.Current.AccessToken, SelectedProjectRole);
                        // A null result shows only the denial alert and stays on this page. An
                        // unsuccessful result shows its description and then returns to the first
                        // page.
                        if (_result != null)
                        {
                            if (_result.IsSuccess)
                            {
                                await DoSocialLogin(_result.ExtraData);
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync(_result.Description, null, "Tamam");
                                await _navigationService.NavigateToFirstPage();
                            }
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                        }
                    }

                    break;

                case GoogleActionStatus.Canceled:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    break;

                case GoogleActionStatus.Unauthorized:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    break;

                case GoogleActionStatus.Error:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Removing the handler keeps repeated attempts from stacking subscriptions and running
            // the registration more than once per login.
            _googleClientManager.OnLogin -= OnLoginCompleted;
        }
        #endregion

        #region FacebookLogin
        public ICommand FacebookLoginCommand => new Command(async () =>
        {
            if (await SelectProjectRole())
            {
                await LoginFacebookAsync();
            }
        });

        private async Task LoginFacebookAsync()
        {
            try
            {

                // Subscribed before the request because the profile arrives through the OnUserData
                // event, not through the awaited response. UserDataDelegate removes itself
                // afterwards.
                _facebookService.OnUserData += UserDataDelegate;

                // These profile fields are requested with read permission for email only.
                string[] fbRequestFields = { "email", "first_name", "picture", "last_name" };

                string[] fbPermisions = { "email" };

                var fbLoginResponse = await _facebookService.RequestUserDataAsync(fbRequestFields, fbPermisions, FacebookPermissionType.Read);

                // Only a cancelled response is handled here. Every other outcome is left to
                // UserDataDelegate.
                if (fbLoginResponse.Status == FacebookActionStatus.Canceled)
                {
                    UserDialogs.Instance.Alert(T("loginpagemodel_alert_sociallogindenied"), null, null);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        private async void UserDataDelegate(object sender, FBEventArgs<string> e)
        {
            switch (e.Status)
            {
                case FacebookActionStatus.Completed:
                    // The profile JSON string is deserialised on a thread-pool thread into a
                    // FacebookUser.
                    var facebookProfile = await Task.Run(() => JsonConvert.DeserializeObject<FacebookUser>(e.Data));

                    using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                    {
                        var _accessToken = facebookProfile.AccessToken;

                        // IsSuccess chooses between the shared social login and showing the
                        // description, then returning to the first page.
                        var _Result = await _accountService.RegisterFacebookUser(facebookProfile, SelectedProjectRole);

                        if (_Result.IsSuccess)
                        {
                            await DoSocialLogin(_Result.ExtraData);
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(_Result.Description);
                            await _navigationService.NavigateToFirstPage();
                        }
                    }

                    break;

                case FacebookActionStatus.Canceled:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    await _navigationService.NavigateToFirstPage();
                    break;

                case FacebookActionStatus.Error:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    await _navigationService.NavigateToFirstPage();
                    break;

                case FacebookActionStatus.Unauthorized:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    await _navigationService.NavigateToFirstPage();
                    break;

                // Any status not listed above returns to the first page without an alert.
                default:
                    await _navigationService.NavigateToFirstPage();
                    break;

            }

            // Unsubscribes so that later Facebook attempts do not invoke this handler again.
            _facebookService.OnUserData -= UserDataDelegate;
        }
        #endregion

        #region AppleLogin

        public ICommand AppleLoginCommand => new Command(async () =>
        {
            if (await SelectProjectRole())
            {
                await LoginAppleAsync();
            }
         });

        /// <summary>
        /// The Apple sign-in implementation is resolved through DependencyService rather than the
        /// MvvmCross container.
        /// </summary>
        private async Task LoginAppleAsync()
        {
            var account = await DependencyService.Get<IAppleSignInService>().SignInAsync();

            // The login is rejected only when both the email and the user id are empty, so an
            // account with just a user id still continues to registration.
            if (string.IsNullOrEmpty(account.Email) && string.IsNullOrEmpty(account.UserId))
            {
                await UserDialogs.Instance.AlertAsync("Giriş işlemi tamamlanamadı.", null, "Tamam");
            }            
            else
            {
                using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                {
                    var _result = await _accountService.RegisterAppleUser(account, SelectedProjectRole);
                    // A null result shows the denial alert and stays on the page. A failed result
                    // shows its description and returns to the first page, the same as the Google
                    // path.
                    if (_result != null)
                    {
                        if (_result.IsSuccess)
                        {
                            await DoSocialLogin(_result.ExtraData);
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(_result.Description);
                            await _navigationService.NavigateToFirstPage();
                        }
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    }
                }
            }
        }

        #endregion
    }
}
