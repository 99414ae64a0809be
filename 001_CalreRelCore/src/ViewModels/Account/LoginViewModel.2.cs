/*
 * Drives the login screen, offering email and password login plus Google, Facebook and Apple
 * sign-in, and then routing the user into the app. Initialize starts LoadInitialData, which
 * restores remembered credentials from settings. LoginCommand checks the fields and calls DoLogin.
 * Each social command first asks for a role through SelectProjectRole; that role is kept in
 * SelectedProjectRole and later read by the register calls in the provider callbacks. A successful
 * registration passes its ExtraData to DoSocialLogin. Both login paths end the same way: the user
 * is saved in the work context once an access token arrives, and navigation branches on whether
 * the user has any groups.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Implementations;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Main;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    /// <summary>
    /// The generic base hands the LoginModel given at navigation time to Prepare. Every command
    /// property builds a new Command object each time it is read.
    /// </summary>
    public class LoginViewModel : BaseViewModel<LoginModel>
    {
        /// <summary>
        /// The Facebook client comes from the plugin's static Current instance. The navigation,
        /// account and work-context services arrive through the constructor.
        /// </summary>
        public LoginViewModel(IMvxNavigationService navigationService, IAccountService accountService, AppContext.IWorkContext workContext)
        {
            _facebookService = CrossFacebookClient.Current;
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so this Email can be overwritten by
        /// LoadInitialData when a remembered login model exists in settings.
        /// </summary>
        public override void Prepare(LoginModel loginModel)
        {
            Email = loginModel.Email;
        }

        #region ActionMethods

        /// <summary>
        /// Reads the setting on every get and raises no change notification, so a binding only sees
        /// a new value when it reads the property again.
        /// </summary>
        public bool ShowSolutionsEveryone => AppContext.Settings.ShowSolutionsEveryone;

        #endregion

        #region TaskProperties

        /// <summary>
        /// Wrapping LoadInitialData in an MvxNotifyTask lets the view bind to its progress.
        /// Returning a finished task keeps navigation from waiting on it.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            return Task.FromResult(0);
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                // Reassigning the same task instance is ignored, so no duplicate notification is
                // raised.
                if (Equals(_loadInitialDataTask, value)) return;

                _loadInitialDataTask = value;

                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        /// <summary>
        /// Defaults are set before settings are read. With nothing remembered, the role stays
        /// Student and RememberMe stays true. With a remembered model, Email, Password and
        /// RememberMe are replaced by its stored values.
        /// </summary>
        private Task LoadInitialData()
        {
            // If the field already holds Student, the setter returns early, and ProjectRoleStr
            // keeps whatever value it had, which is null on a fresh instance.
            SelectedProjectRole = ProjectRoles.Student;

            RememberMe = true;

            var loginModel = AppContext.Settings.RememberedLoginModel;

            // DoLogin stores null here whenever RememberMe was off, so null means there are no
            // credentials to restore.
            if (loginModel == null)
                return Task.CompletedTask;

            Email = loginModel.Email;

            Password = loginModel.Password;

            RememberMe = loginModel.RememberMe;

            return Task.CompletedTask;
        }
        #endregion

        #region CustomProperties

        public string Email
        {
            get => _email;
            set
            {
                // The comparison is ordinal, so a change in case alone still counts as a change
                // and notifies.
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;

                _email = value;

                RaisePropertyChanged(() => Email);
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal)) return;

                _password = value;

                RaisePropertyChanged(() => Password);
            }
        }

        /// <summary>
        /// Besides RememberMe itself, this raises notifications for both toggle commands. Views
        /// bound to them then re-read the properties and receive new Command instances.
        /// </summary>
        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                if (_rememberMe == value) return;

                _rememberMe = value;

                RaisePropertyChanged(() => RememberMe);

                RaisePropertyChanged(() => ChangeRememberMeCommand);

                RaisePropertyChanged(() => RememberMeSwitchCommand);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Flips RememberMe. Because the setter guards against equal values, every call changes the
        /// value and notifies.
        /// </summary>
        public ICommand ChangeRememberMeCommand => new Command(() => RememberMe = !RememberMe);

        /// <summary>
        /// A null or empty Email or Password stops here with an alert, but whitespace-only values
        /// pass through to DoLogin.
        /// </summary>
        public ICommand LoginCommand => new Command(async () =>
        {
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                UserDialogs.Instance.Alert(T("loginpagemodel_alert_nousernameorpassword"), null, null);

                return;
            }

            await DoLogin();
        });

        /// <summary>
        /// Registration needs a role first. If the picker is dismissed, SelectProjectRole returns
        /// false and nothing navigates. Otherwise the chosen role travels in
        /// RegisterModel.ProjectRole.
        /// </summary>
        public ICommand RegisterCommand => new Command(async () =>
        {
            if (await SelectProjectRole())
            {
                await _navigationService.Navigate<RegisterViewModel, RegisterModel>(new RegisterModel { ProjectRole = SelectedProjectRole });
            }
        });

        /// <summary>
        /// SyncAppSettings is awaited before the flag is read, so the decision uses settings as
        /// they are after that call returns. When the flag is off, only a toast is shown.
        /// </summary>
        public ICommand SolutionsPageCommand => new Command(async () =>
        {
            await Mvx.IoCProvider.Resolve<IMainService>().SyncAppSettings();
            
            if (AppContext.Settings.ShowSolutionsEveryone)
            {
                await _navigationService.Navigate<SolutionListViewModel>();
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
                if (string.Equals(_projectRoleStr, value, StringComparison.Ordinal)) return;

                _projectRoleStr = value;

                RaisePropertyChanged(() => ProjectRoleStr);
            }
        }

        /// <summary>
        /// Does the same as ChangeRememberMeCommand, exposed under a second name for binding.
        /// </summary>
        public ICommand RememberMeSwitchCommand => new Command(() => RememberMe = !RememberMe);

        /// <summary>
        /// This is the role shared across the screen. The role picker writes it, and the register
        /// calls for Google, Facebook and Apple, as well as RegisterCommand, read it.
        /// </summary>
        public ProjectRoles SelectedProjectRole
        {
            get => _selectedProjectRole;
            set
            {
                if (_selectedProjectRole == value) return;

                _selectedProjectRole = value;

                RaisePropertyChanged(() => SelectedProjectRole);

                // Student maps to the first label. Any other value, Teacher included, maps to the
                // second label.
                ProjectRoleStr = SelectedProjectRole == ProjectRoles.Student ? "Öğrenciyim" : "Öğretmenim";
            }
        }

        public Command SelectProjectRoleCommand => new Command(async () => await SelectProjectRole());

        /// <summary>
        /// Shows an action sheet with the two role labels and a cancel button, then matches the
        /// returned string against the same array. For example, picking the second label sets
        /// Teacher and returns true. Cancel returns a string not in the array, so the method shows
        /// a toast and returns false, and the calling commands stop.
        /// </summary>
        public async Task<bool> SelectProjectRole()
        {
            var roles = new string[] { "Öğrenciyim", "Öğretmenim" };

            string strSelectedRole = await UserDialogs.Instance.ActionSheetAsync("Üye Tipi Seçin", "Vazgeç", null, null, roles);
            if (roles.Contains(strSelectedRole))
            {
                // Only the second label yields Teacher. The first label falls through to Student.
                SelectedProjectRole = strSelectedRole == "Öğretmenim" ? ProjectRoles.Teacher : ProjectRoles.Student;
                return true;
            }

            UserDialogs.Instance.Toast("Kullanıcı Tipi Seçilmedi!");
            return false;
        }

        public ICommand PasswordRecoveryRequestPageCommand => new Command(async () => await _navigationService.Navigate<PasswordRecoveryRequestViewModel>());

        #endregion

        #region Methods

        #region LoginMethods
        /// <summary>
        /// Runs under a loading dialog that the using block closes on success, on failure and on
        /// exception. Success means a non-empty access_token. Any exception is logged and shown as
        /// a short toast, so it never reaches the command.
        /// </summary>
        private async Task DoLogin()
        {
            try
            {
                using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_dologin")))
                {
                    var loginModel = new LoginModel { Email = Email, Password = Password, RememberMe = RememberMe };

                    // The remembered model is written, or cleared, before the service call. The
                    // stored choice therefore stands even when the login then fails or throws.
                    AppContext.Settings.RememberedLoginModel = RememberMe ? loginModel : null;

                    var loginResult = await _accountService.DoLoginAsync(loginModel);

                    if (!string.IsNullOrEmpty(loginResult.access_token))
                    {
                        // Passes true here, while the social path passes false. These are the only
                        // two calls to SaveCurrentUser in this class.
                        _workContext.SaveCurrentUser(loginResult, true);

                        // A user with at least one group goes to MainViewModel with true as the
                        // parameter. A null or empty group list sends the user to
                        // ChangeClassViewModel instead.
                        if (_workContext.CurrentUser.UserGroups != null && _workContext.CurrentUser.UserGroups.Any())
                        {
                            await _navigationService.Navigate<MainViewModel, bool>(true);
                        }
                        else
                        {
                            await _navigationService.Navigate<ChangeClassViewModel>();
                        }
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_loginerror", loginResult.error), null, "Tamam");
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
                UserDialogs.Instance.Toast("Giriş Başarısız.");
            }
        }

        /// <summary>
        /// The res argument is the ExtraData of a registration result, of a type not known here.
        /// Serializing it and deserializing it as a LoginModel copies across any fields whose names
        /// match. The account is marked social, and the password is filled with a fresh GUID so it
        /// is never empty. Exceptions are logged only; the user gets no toast.
        /// </summary>
        private async Task DoSocialLogin(object res)
        {
            try
            {
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

                var loginModel = jsonConverter.DeserializeObject<LoginModel>(jsonConverter.SerializeObject(res));
                loginModel.SocialAccount = true;
                loginModel.Password = Guid.NewGuid().ToString();
                var loginResult = await _accountService.DoLoginAsync(loginModel);
                if (!string.IsNullOrEmpty(loginResult.access_token))
                {
                    _workContext.SaveCurrentUser(loginResult, false);

                    if (_workContext.CurrentUser.UserGroups != null && _workContext.CurrentUser.UserGroups.Any())
                    {
                        // Awaiting the ContinueWith waits for the navigation to finish, but a
                        // fault in the navigation task is not rethrown here, because the
                        // continuation completes either way.
                        await _navigationService.Navigate<MainViewModel, bool>(true).ContinueWith(r => Task.CompletedTask);
                    }
                    else
                    {
                        await _navigationService.Navigate<ChangeClassViewModel>().ContinueWith(r => Task.CompletedTask);
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_loginerror", loginResult.error), null, null).ContinueWith(r => Task.CompletedTask);
                }
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }
        }
        #endregion

        #region GoogleLogin
        /// <summary>
        /// The role must be chosen before the Google flow starts, because OnLoginCompleted reads
        /// SelectedProjectRole when it registers the user.
        /// </summary>
        public ICommand GoogleLoginCommand => new Command(async () =>
        {
            if (await SelectProjectRole())
            {
                await LoginGoogleAsync();
            }
        });

        /// <summary>
        /// CrossGoogleClient.Current is read on every access instead of being cached in a field.
        /// </summary>
        private IGoogleClientManager _googleClientManager => CrossGoogleClient.Current;

        /// <summary>
        /// The handler is attached before LoginAsync because the login result arrives through the
        /// OnLogin event, not through a return value. OnLoginCompleted detaches itself. The listed
        /// Google exception types all show the denied alert, the base exception type also appends
        /// its message, and any other exception propagates to the command.
        /// </summary>
        public async Task LoginGoogleAsync()
        {
            _googleClientManager.OnLogin += OnLoginCompleted;
            try
            {
                await _googleClientManager.LoginAsync();
            }
            catch (GoogleClientSignInNetworkErrorException)
            {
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
        /// This async void event handler receives the Google result. On Completed, it registers the
        /// user with the plugin's current access token and the selected role. A null result shows
        /// the denied alert. A failed result shows its Description and returns to the first page. A
        /// successful result continues in DoSocialLogin.
        /// </summary>
        private async void OnLoginCompleted(object sender, GoogleClientResultEventArgs<GoogleUser> loginEventArgs)
        {
            switch (loginEventArgs.Status)
            {
                case GoogleActionStatus.Completed:
                    using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                    {
                        var _result = await _accountService.RegisterGoogleUser(loginEventArgs.Data, Plugin.GoogleClient.CrossGoogleClient.Current.AccessToken, SelectedProjectRole);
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

            // The handler is detached only after the switch has run, so a later login attaches it
            // again without stacking duplicates from earlier completed runs.
            _googleClientManager.OnLogin -= OnLoginCompleted;
        }
        #endregion

        #region FacebookLogin
        /// <summary>
        /// As with Google, the role is chosen first because UserDataDelegate passes
        /// SelectedProjectRole to RegisterFacebookUser.
        /// </summary>
        public ICommand FacebookLoginCommand => new Command(async () =>
        {
            if (await SelectProjectRole())
            {
                await LoginFacebookAsync();
            }
        });

        /// <summary>
        /// Requests the email, first_name, picture and last_name fields with read permission for
        /// email. Profile data reaches UserDataDelegate through the OnUserData event. Only a
        /// Canceled status in the direct response is handled here. Exceptions are logged without
        /// telling the user.
        /// </summary>
        private async Task LoginFacebookAsync()
        {
            try
            {

                _facebookService.OnUserData += UserDataDelegate;

                string[] fbRequestFields = { "email", "first_name", "picture", "last_name" };

                string[] fbPermisions = { "email" };

                var fbLoginResponse = await _facebookService.RequestUserDataAsync(fbRequestFields, fbPermisions, FacebookPermissionType.Read);

                if (fbLoginResponse.Status == FacebookActionStatus.Canceled)
                {
                    UserDialogs.Instance.Alert(T("loginpagemodel_alert_sociallogindenied"), null, null);
                }
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }
        }

        /// <summary>
        /// On Completed, the JSON in e.Data is deserialized into a FacebookUser on the thread pool,
        /// and the user is registered with the selected role. A success continues in DoSocialLogin.
        /// Every other status, including unknown ones, returns to the first page, and the listed
        /// failure statuses show the denied alert first.
        /// </summary>
        private async void UserDataDelegate(object sender, FBEventArgs<string> e)
        {
            switch (e.Status)
            {
                case FacebookActionStatus.Completed:
                    var facebookProfile = await Task.Run(() => JsonConvert.DeserializeObject<FacebookUser>(e.Data));

                    using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                    {
                        var _accessToken = facebookProfile.AccessToken;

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

                default:
                    await _navigationService.NavigateToFirstPage();
                    break;

            }

            // Detaching here, after the switch, pairs with the attach in LoginFacebookAsync, so
            // the next attempt starts with one handler.
            _facebookService.OnUserData -= UserDataDelegate;
        }
        #endregion

        #region AppleLogin

        /// <summary>
        /// Apple sign-in follows the same pattern: the role is chosen first, then RegisterAppleUser
        /// reads SelectedProjectRole.
        /// </summary>
        public ICommand AppleLoginCommand => new Command(async () =>
        {
            if (await SelectProjectRole())
            {
                await LoginAppleAsync();
            }
         });

        /// <summary>
        /// The sign-in service is the platform implementation returned by DependencyService.
        /// Failure is assumed only when both Email and UserId are null or empty, so either one is
        /// enough to register. For example, an account with a UserId but no email still goes on to
        /// RegisterAppleUser.
        /// </summary>
        private async Task LoginAppleAsync()
        {
            var account = await DependencyService.Get<IAppleSignInService>().SignInAsync();

            if (string.IsNullOrEmpty(account.Email) && string.IsNullOrEmpty(account.UserId))
            {
                await UserDialogs.Instance.AlertAsync("Giriş işlemi tamamlanamadı.", null, "Tamam");
            }            
            else
            {
                using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                {
                    var _result = await _accountService.RegisterAppleUser(account, SelectedProjectRole);
                    // A null result shows the denied alert without navigating. A failed result
                    // shows its Description and returns to the first page.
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

        #endregion

        #region Variables

        private readonly IMvxNavigationService _navigationService;

        private readonly IAccountService _accountService;

        private readonly AppContext.IWorkContext _workContext;

        /// <summary>
        /// Assigned once in the constructor. LoginFacebookAsync and UserDataDelegate use this same
        /// instance to attach and detach the handler.
        /// </summary>
        private readonly IFacebookClient _facebookService;

        private string _email;

        private string _password;

        private bool _rememberMe;

        private MvxNotifyTask _loadInitialDataTask;

        private ProjectRoles _selectedProjectRole;

        private string _projectRoleStr;

        #endregion
    }
}
