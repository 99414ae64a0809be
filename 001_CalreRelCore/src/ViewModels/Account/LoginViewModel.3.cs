/*
 * Runs the login screen: email/password sign-in plus Google, Facebook and Apple sign-in, all
 * ending in the account service's DoLoginAsync and a navigation chosen by whether the current user
 * has any user groups. Email login reads the bound Email, Password and RememberMe properties. Each
 * social flow first registers the provider's profile with the account service together with the
 * selected UserType, then hands the returned ExtraData to DoSocialLogin. The Google and Facebook
 * flows attach an event handler before starting the provider request and detach it at the end of
 * that handler, so the result is processed in the handler, not at the call site. MvvmCross calls
 * Prepare before Initialize, so a remembered login loaded during initialization replaces the email
 * passed in by navigation.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using Plugin.FacebookClient.Shared;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace CalreRel.Core.ViewModels.Account
{
    /// <summary>
    /// The LoginModel type argument is the navigation parameter type received by Prepare.
    /// </summary>
    public class LoginViewModel : BaseViewModel<LoginModel>
    {
        #region Fields

        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Resolved from the plugin's static instance in the constructor rather than injected like
        /// the other services.
        /// </summary>
        private readonly IFacebookClient _facebookService;

        /// <summary>
        /// Backing field for LoadInitialDataTask; set once per Initialize call.
        /// </summary>
        private MvxNotifyTask _loadinitialDataTask;
        /// <summary>
        /// Chosen through SelectTypeCommand and sent with every social registration and with
        /// RegisterModel; the email/password login does not use it.
        /// </summary>
        private ProjectRoles _userType;
        private string _email;
        private string _password;
        /// <summary>
        /// Decides in DoLogin whether the entered credentials are written to settings or the stored
        /// entry is cleared.
        /// </summary>
        private bool _rememberMe;

        #endregion

        #region ctor

        public LoginViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext)
        {
            _facebookService = CrossFacebookClient.Current;
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
        }

        /// <summary>
        /// Copies only the email; if settings hold a remembered login, LoadInitialData later
        /// overwrites it.
        /// </summary>
        public override void Prepare(LoginModel loginModel)
        {
            Email = loginModel.Email;
        }

        /// <summary>
        /// Wraps LoadInitialData in MvxNotifyTask so the view can bind to its state, and returns a
        /// finished task at once.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            return Task.FromResult(0);
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadinitialDataTask;
            private set
            {
                // Reassigning the same task raises no notification.
                if (Equals(_loadinitialDataTask, value))
                    return;
                _loadinitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        #endregion

        #region LoadInitialData

        /// <summary>
        /// Defaults RememberMe to true first, so with nothing stored the switch shows on; with a
        /// stored model, all three fields come from it, including its saved RememberMe value.
        /// </summary>
        private Task LoadInitialData()
        {
            RememberMe = true;
            var rememberedLoginModel = AppContext.Settings.RememberedLoginModel;
            if (rememberedLoginModel==null)
                return Task.CompletedTask;

            Email = rememberedLoginModel.Email;
            Password = rememberedLoginModel.Password;
            RememberMe = rememberedLoginModel.RememberMe;
            return Task.CompletedTask;
        }

        #endregion

        #region Properties

        public ProjectRoles UserType
        {
            get => _userType;

            set
            {
                if (_userType == value)
                    return;
                _userType = value;
                RaisePropertyChanged(() => UserType);
            }
        }
        /// <summary>
        /// Each read builds a new Command; the action sheet offers two entries, the first setting
        /// Teacher and the second Student, and dismissing it leaves UserType unchanged.
        /// </summary>
        public Command SelectTypeCommand
        {
            get
            {
                return new Command(() =>
                {
                    var page = new ActionSheetConfig()
                        .Add("Öğretmen Olarak Kullan", () =>
                        {
                            UserType = ProjectRoles.Teacher;
                        })
                        .Add("Öğrenci Olarak Kullan", () =>
                        {
                            UserType = ProjectRoles.Student;
                        });
                    // Not awaited: the command returns at once and UserType changes only when the
                    // user taps an entry.
                    UserDialogs.Instance.ActionSheet(page);
                });
            }
        }

        #region BasicUserInformation

        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _email, value);
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _password, value);
            }
        }

        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                if (_rememberMe == value)
                    return;

                SetProperty(ref _rememberMe, value);
                // The two command properties create a new Command on each read, so raising these
                // makes bound controls fetch fresh instances.
                RaisePropertyChanged(() => ChangeRememberMeCommand);
                RaisePropertyChanged(() => RememberMeSwitchCommand);
            }
        }

        #endregion
        #endregion

        #region Commands

        /// <summary>
        /// Both this and RememberMeSwitchCommand flip the same flag; a tap on either turns true
        /// into false and back.
        /// </summary>
        public ICommand ChangeRememberMeCommand => new Command(() => { RememberMe = !RememberMe; });

        /// <summary>
        /// Null or empty fields stop here with an alert; a whitespace-only value still reaches
        /// DoLogin.
        /// </summary>
        public ICommand LoginCommand => new Command(async () =>
        {
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                UserDialogs.Instance.Alert(T("loginpagemodel_alert_nousernameorpassword"));
                return;
            }

            await DoLogin();
        });

        /// <summary>
        /// Only the selected role is carried to registration; the typed email is not.
        /// </summary>
        public ICommand RegisterCommand => new Command(async () =>
        {
            var registerModel = new RegisterModel
            {
               ProjectRole = UserType
            };
            await _navigationService.Navigate<RegisterViewModel, RegisterModel>(registerModel);
        });

        public ICommand SolutionsPageCommand => new Command(async () =>
        {
            await _navigationService.Navigate<SolutionListViewModel>();
        });

        public ICommand RememberMeSwitchCommand => new Command(() => { RememberMe = !RememberMe; });

        public ICommand PasswordRecoveryRequestPageCommand => new Command(async () =>
        {
            await _navigationService.Navigate<PasswordRecoveryRequestViewModel>();
        });

        #endregion

        #region Methods

        /// <summary>
        /// The loading dialog stays up through the service call and the following navigation
        /// because it is disposed only when the using block ends. Settings are written before the
        /// call, so the credentials are remembered, or the stored entry cleared, whether or not
        /// login then succeeds.
        /// </summary>
        private async Task DoLogin()
        {
            using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_dologin")))
            {
                var loginModel = new LoginModel
                {
                    Email = Email,
                    Password = Password,
                    RememberMe = RememberMe
                };

                AppContext.Settings.RememberedLoginModel = RememberMe ? loginModel : null;
                var result = await _accountService.DoLoginAsync(loginModel);

                // A non-empty access_token is the only success test; otherwise result.error is
                // passed into the localized error text.
                if (!string.IsNullOrEmpty(result.access_token))
                {
                    // The email path passes true here, while DoSocialLogin passes false to the
                    // same method.
                    _workContext.SaveCurrentUser(result, true);
                    // At least one group leads to MainViewModel with true; a null or empty group
                    // list leads to ChangeClassViewModel.
                    if (_workContext.CurrentUser.UserGroups!=null && _workContext.CurrentUser.UserGroups.Any())
                        await _navigationService.Navigate<ViewModels.Main.MainViewModel, bool>(true);
                    else
                    {
                        await _navigationService.Navigate<ChangeClassViewModel>();
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_loginerror", result.error), null, "Tamam");
                }
            }
        }

        /// <summary>
        /// Receives ExtraData of unknown shape from a registration result and copies it into a
        /// LoginModel by serializing and deserializing through the MvvmCross JSON converter, so
        /// only properties whose names match LoginModel carry over. Example: an object with Email
        /// and Password properties yields a LoginModel with those two set. It shows no loading
        /// dialog itself; every caller invokes it inside its own loading block, and it never writes
        /// the remembered login.
        /// </summary>
        private async Task DoSocialLogin(object res)
        {
            var converter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
            var json = converter.SerializeObject(res);

            var loginModel = converter.DeserializeObject<LoginModel>(json);

            // Marks the request as a social login so it is distinguishable from the email/password
            // path.
            loginModel.SocialAccount = true;
            var result = await _accountService.DoLoginAsync(loginModel);

            if (!string.IsNullOrEmpty(result.access_token))
            {
                _workContext.SaveCurrentUser(result, false);


                // Awaiting a ContinueWith that ignores its antecedent waits for navigation or the
                // alert to finish, but does not rethrow any exception from it.
                if (_workContext.CurrentUser.UserGroups != null && _workContext.CurrentUser.UserGroups.Any())
                    await _navigationService.Navigate<ViewModels.Main.MainViewModel, bool>(true).ContinueWith(r => Task.CompletedTask);
                else
                    await _navigationService.Navigate<ChangeClassViewModel>().ContinueWith(r => Task.CompletedTask);
            }
            else
            {
                await UserDialogs.Instance
                    .AlertAsync(T("loginpagemodel_alert_loginerror", result.error)).ContinueWith(r => Task.CompletedTask);
            }
        }


        public ICommand GoogleLoginCommand => new Command(async () =>
        {
            await LoginGoogleAsync();
        });


        /// <summary>
        /// Reads the plugin's static instance on every access.
        /// </summary>
        private IGoogleClientManager _googleClientManager => CrossGoogleClient.Current;

        /// <summary>
        /// Attaches OnLoginCompleted before LoginAsync so that handler sees the outcome; the
        /// returned user is not used here. Every caught Google exception produces the same denial
        /// alert, and the last clause, for any other GoogleClientBaseException, appends ex.Message
        /// to it.
        /// </summary>
        public async Task LoginGoogleAsync()
        {
            _googleClientManager.OnLogin += OnLoginCompleted;
            try
            {
                var loggedInUser = await _googleClientManager.LoginAsync();
            }
            catch (GoogleClientSignInNetworkErrorException ex)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientSignInCanceledErrorException ex)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientSignInInvalidAccountErrorException ex)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientSignInInternalErrorException internalEx)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientNotInitializedErrorException notInitEx)
            {
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
            }
            catch (GoogleClientBaseException ex)
            {
                await UserDialogs.Instance.AlertAsync($"{T("loginpagemodel_alert_sociallogindenied")}{ex.Message}", null, "Tamam");
            }
        }

        /// <summary>
        /// Runs as an async void event handler, so the awaited calls inside run after the raising
        /// code has already returned. Completed registers the Google profile and continues to
        /// DoSocialLogin on success. A failed result shows its Description and returns to the first
        /// page, and a null result shows only the denial alert. Any status not listed throws before
        /// the handler is detached.
        /// </summary>
        private async void OnLoginCompleted(object sender, GoogleClientResultEventArgs<GoogleUser> loginEventArgs)
        {
            switch (loginEventArgs.Status)
            {
                case GoogleActionStatus.Completed:
                {
                    using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                    {
                        // The access token is taken from the plugin's current instance, not from
                        // the event arguments.
                        var res = await _accountService.RegisterGoogleUser(loginEventArgs.Data, CrossGoogleClient.Current.AccessToken, UserType);
                        if (res != null)
                        {
                            if (res.IsSuccess)
                                await DoSocialLogin(res.ExtraData);
                            else
                            {
                                await UserDialogs.Instance.AlertAsync($"{res.Description}", null, "Tamam");
                                await _navigationService.NavigateToFirstPage();
                            }
                        }
                        else
                            await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    }
                    break;
                }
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
            // Detaching here keeps a later tap from adding a second subscription that would handle
            // one login twice.
            _googleClientManager.OnLogin -= OnLoginCompleted;
        }



        public ICommand FacebookLoginCommand => new Command(async () =>
        {
            await LoginFacebookAsync();
        });


        /// <summary>
        /// Subscribes UserDataDelegate first, then requests four profile fields with the email
        /// permission; a Canceled response also shows the denial alert here.
        /// </summary>
        private async Task LoginFacebookAsync()
        {
            try
            {
                _facebookService.OnUserData += UserDataDelegate;
                var requestedData = new[] { "email", "first_name", "picture", "last_name" };
                var followingPermissions = new[] { "email" };
                var facebookResponse = await _facebookService.RequestUserDataAsync(requestedData, followingPermissions);

                if (facebookResponse.Status ==FacebookActionStatus.Canceled)
                {
                    UserDialogs.Instance.Alert(T("loginpagemodel_alert_sociallogindenied"));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deserializes the JSON string into FacebookUser on a thread-pool thread, then registers
        /// it with the selected UserType inside a loading dialog. Every status other than Completed
        /// ends on the first page, and the three named ones show the denial alert first.
        /// </summary>
        private async void UserDataDelegate(object sender, FBEventArgs<string> e)
        {
            switch (e.Status)
            {
                case FacebookActionStatus.Completed:
                {
                    var facebookProfile = await Task.Run(() => JsonConvert.DeserializeObject<FacebookUser>(e.Data));

                    using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
                    {
                        var accessToken = facebookProfile.AccessToken;

                        var result = await _accountService.RegisterFacebookUser(facebookProfile, UserType);
                        if (result.IsSuccess)
                        {
                            await DoSocialLogin(result.ExtraData);
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync($"{result.Description}");
                            await _navigationService.NavigateToFirstPage();
                        }
                    }

                    break;
                }
                case FacebookActionStatus.Canceled:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    await _navigationService.NavigateToFirstPage();
                    break;
                case FacebookActionStatus.Unauthorized:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    await _navigationService.NavigateToFirstPage();
                    break;
                case FacebookActionStatus.Error:
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                    await _navigationService.NavigateToFirstPage();
                    break;
                default:
                    await _navigationService.NavigateToFirstPage();
                    break;
            }

            // Removed after every branch, so each FacebookLoginCommand run handles its result
            // once.
            _facebookService.OnUserData -= UserDataDelegate;
        }


        public ICommand AppleLoginCommand => new Command(async () =>
        {
            await LoginAppleAsync();
        });
        /// <summary>
        /// Fails early only when both Email and UserId are empty; for example an empty Email with a
        /// non-empty UserId still proceeds to registration.
        /// </summary>
        private async Task LoginAppleAsync()
        {
            var result = await DependencyService.Get<Services.Implementations.IAppleSignInService>().SignInAsync();


            if (string.IsNullOrEmpty(result.Email) && string.IsNullOrEmpty(result.UserId))
            {
                await UserDialogs.Instance.AlertAsync($"Giriş işlemi tamamlanamadı.", null, "Tamam");
                return;
            }

            using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_synchronizinginformation")))
            {
                // The selected UserType travels with the Apple result so the new account gets that
                // role.
                var registerResult = await _accountService.RegisterAppleUser(result, UserType);


                // A null result shows the denial alert and stays on this page; a failed one shows
                // its Description and goes to the first page.
                if (registerResult!=null)
                {
                    if (registerResult.IsSuccess)
                    {
                        await DoSocialLogin(registerResult.ExtraData);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync($"{registerResult.Description}");
                        await _navigationService.NavigateToFirstPage();
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_sociallogindenied"), null, "Tamam");
                }
                   
            }
        }


        #endregion
    }
}
