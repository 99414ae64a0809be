/*
 * Backs a sign-up form: Prepare copies email, names and role from an incoming RegisterModel and
 * decides whether phone and school are mandatory, and the bound properties and commands then
 * collect the rest of the input, consent flags and a school picked on a separate screen.
 * RegisterCommand runs DoRegister, which checks every rule, reports all failures in one alert, and
 * otherwise sends a new RegisterModel to the account service. After a successful registration,
 * DoLogin signs in with the same credentials, stores the user in the work context and navigates
 * onward. Prepare has to run before registering, because the two required flags it sets drive
 * validation.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Resources;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Browser;
using CalreRel.Core.ViewModels.Main;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public class RegisterViewModel : BaseViewModel<RegisterModel>
    {
        #region fields

        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly IWorkContext _workContext;
        private readonly IUserDialogs _userDialogs;

        private string _email;
        private string _password;
        private string _confirmPassword;
        private string _firstName;
        private string _lastName;
        private string _mobilePhone;
        private bool _mailActive;
        private bool _isApprovedKVKK;
        private bool _isApprovedExplicitConsent;
        private ProjectRoles _projectRole;
        private string _schoolName;
        private SelectListItem _selectedSchool;
        private ObservableCollection<SelectListItem> _schools;

        #endregion

        public RegisterViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext, IUserDialogs userDialogs)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
            _userDialogs = userDialogs;
        }

        public override void Prepare(RegisterModel registerModel)
        {
            Email = registerModel.Email;
            FirstName = registerModel.FirstName;
            LastName = registerModel.LastName;
            ProjectRole = registerModel.ProjectRole;
            // && binds tighter than ||, so this reads (not Student and not SchoolStudent) ||
            // setting. For a Student or SchoolStudent the phone is required only when
            // Settings.MobilePhoneIsRequired is true. For any other role it is always required.
            // The flag is computed once here and does not follow later ProjectRole changes.
            this.MobilePhoneIsRequired = ProjectRole != ProjectRoles.Student && ProjectRole != ProjectRoles.SchoolStudent || Settings.MobilePhoneIsRequired;
            // Same precedence as the line above, using Settings.SchoolIsRequired for the two
            // student roles.
            this.SchoolIsRequired = ProjectRole != ProjectRoles.Student && ProjectRole != ProjectRoles.SchoolStudent || Settings.SchoolIsRequired;
        }

        #region properties

        public string Email
        {
            get => _email;
            set
            {
                // An ordinal match returns before SetProperty, so assigning an identical string
                // raises no change notification. The other string properties follow the same
                // pattern.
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

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _confirmPassword, value);
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _firstName, value);
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _lastName, value);
            }
        }

        public string MobilePhone
        {
            get => _mobilePhone;
            set
            {
                if (string.Equals(_mobilePhone, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _mobilePhone, value);
            }
        }

        public bool MailActive
        {
            get => _mailActive;
            set
            {
                if (_mailActive == value)
                    return;

                SetProperty(ref _mailActive, value);
                // Raising a change for the command property makes bound controls read it again,
                // and its getter builds a new Command on every access.
                RaisePropertyChanged(() => MailActiveChanged);
            }
        }

        public bool IsApprovedKVKK
        {
            get => _isApprovedKVKK;
            set
            {
                if (_isApprovedKVKK == value)
                    return;

                SetProperty(ref _isApprovedKVKK, value);
                RaisePropertyChanged(() => IsApprovedKVKKChanged);
            }
        }

        public bool IsApprovedExplicitConsent
        {
            get => _isApprovedExplicitConsent;
            set
            {
                if (_isApprovedExplicitConsent == value)
                    return;

                SetProperty(ref _isApprovedExplicitConsent, value);
                RaisePropertyChanged(() => IsApprovedExplicitConsentChanged);
            }
        }

        public ProjectRoles ProjectRole
        {
            get => _projectRole;
            set
            {
                if (_projectRole == value)
                    return;

                // Assigned directly with a manual notification; MobilePhoneIsRequired and
                // SchoolIsRequired are not recalculated here.
                _projectRole = value;
                RaisePropertyChanged(() => ProjectRole);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The picker is opened with true and returns the chosen SelectListItem. A null result,
        /// such as backing out without a choice, leaves the current selection unchanged.
        /// </summary>
        public ICommand SelectSchoolCommand => new Command(async () =>
        {
            var school = await _navigationService.Navigate<SchoolPickerViewModel, bool, SelectListItem>(true);
            if (school != null)
            {
                this.SelectedSchool = school;
            }
        });

        public ICommand MailActiveChanged => new Command(() => MailActive = !MailActive);

        public ICommand IsApprovedKVKKChanged => new Command(() => IsApprovedKVKK = !IsApprovedKVKK);

        /// <summary>
        /// Opening the text counts as approval: the flag is set to true before navigation, whatever
        /// the user then does in the browser page.
        /// </summary>
        public ICommand OpenKVKKPageCommand => new Command(async () =>
        {
            IsApprovedKVKK = true;
            await _navigationService.Navigate<BrowserViewModel, BrowserModel>(new BrowserModel { Title = "KVKK Bilgilendirme Metni", Uri = Constants.KVKKPage, HideAddressBar = true });
        });

        public ICommand IsApprovedExplicitConsentChanged => new Command(() => IsApprovedExplicitConsent = !IsApprovedExplicitConsent);

        /// <summary>
        /// Like the KVKK page, opening the text sets approval first. This flag is not one of
        /// DoRegister's checks and is not copied into the submitted model.
        /// </summary>
        public ICommand ExplicitConsentPageCommand => new Command(async () =>
        {
            IsApprovedExplicitConsent = true;
            await _navigationService.Navigate<BrowserViewModel, BrowserModel>(new BrowserModel { Title = "Açık Rıza Metni", Uri = Constants.ExplicitConsentPage, HideAddressBar = true });
        });

        #endregion

        /// <summary>
        /// DoRegister sends SchoolName as null, so this value never reaches the service; the school
        /// travels only as SelectedSchool's IntValue.
        /// </summary>
        public string SchoolName
        {
            get => _schoolName;
            set
            {
                if (string.Equals(_schoolName, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _schoolName, value);
            }
        }

        public SelectListItem SelectedSchool
        {
            get => _selectedSchool;
            set
            {
                if (Equals(_selectedSchool, value))
                    return;

                SetProperty(ref _selectedSchool, value);
            }
        }

        /// <summary>
        /// Nothing in this class assigns the collection; selection goes through
        /// SchoolPickerViewModel instead.
        /// </summary>
        public ObservableCollection<SelectListItem> Schools
        {
            get => _schools;
            set
            {
                if (Equals(_schools, value))
                    return;

                SetProperty(ref _schools, value);
            }
        }

        /// <summary>
        /// A new Command wrapping DoRegister is created each time the property is read.
        /// </summary>
        public ICommand RegisterCommand => new Command(async () => await DoRegister());

        /// <summary>
        /// Success is judged only by a non-empty access_token on the result. When it is empty, the
        /// service's error text is inserted into a localized alert.
        /// </summary>
        async Task DoLogin(LoginModel loginModel)
        {
            using (_userDialogs.Loading(T("loginpagemodel_loading_dologin")))
            {
                // The remembered login is cleared before the attempt, so a stale saved login
                // cannot outlive this new account.
                Settings.RememberedLoginModel = null;
                var result = await _accountService.DoLoginAsync(loginModel);
                if (!string.IsNullOrEmpty(result.access_token))
                {
                    _workContext.SaveCurrentUser(result, true);
                    // A user with at least one group goes straight to the main screen. A null or
                    // empty UserGroups list routes to ChangeClassViewModel first.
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
                    await _userDialogs.AlertAsync(T("loginpagemodel_alert_loginerror", result.error), okText: "Tamam");
                }
            }
        }

        async Task DoRegister()
        {
            // The loading overlay is disposed only when the using block ends, so it spans
            // validation, the service call, the nested login and any alert awaited inside.
            using (_userDialogs.Loading("Kayıt işlemi gerçekleştiriliyor"))
            {
                // Each failed check adds an error rather than returning, so a form with several
                // problems gets one alert listing all of them via Description.
                var resultStatus = new ResultStatus();
                //validate

                if (string.IsNullOrEmpty(Email))
                    resultStatus.AddError("E-Posta adresi boş bırakılamaz");

                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                    resultStatus.AddError("İsim veya soyisim boş bırakılamaz");

                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword))
                    resultStatus.AddError("Parola boş bırakılamaz");

                // This uses string equality, so null and null count as matching and only the empty
                // error above fires. A null password with an empty confirmation also differs,
                // adding both errors. "abc" against "abd" adds only the mismatch.
                if (Password != ConfirmPassword)
                    resultStatus.AddError("Parolalar uyuşmuyor");

                if (!IsApprovedKVKK)
                    resultStatus.AddError("KVKK Bilgilendirme Metni okunmalıdır");

                // MobilePhoneIsRequired comes from Prepare. For a student role with the setting
                // off, an empty phone passes.
                if (MobilePhoneIsRequired && string.IsNullOrEmpty(MobilePhone))
                    resultStatus.AddError("Telefon numarası boş bırakılamaz");

                // Only null is rejected, so any item returned by the school picker satisfies this
                // check.
                if (SchoolIsRequired && SelectedSchool == null)
                    resultStatus.AddError("Okul seçilmedi");

                if (resultStatus.IsSuccess)
                {
                    // SchoolId is null when no school was picked. This can only pass validation
                    // when SchoolIsRequired is false.
                    var registerModel = new RegisterModel
                    {
                        Email = Email,
                        FirstName = FirstName,
                        LastName = LastName,
                        Password = Password,
                        ConfirmPassword = ConfirmPassword,
                        SchoolId = SelectedSchool?.IntValue,
                        SchoolName = null,
                        MobilePhone = MobilePhone,
                        MailActive = MailActive,
                        IsApprovedKVKK = IsApprovedKVKK,
                        ProjectRole = ProjectRole
                    };
                    var registerResult = await _accountService.DoRegister(registerModel);
                    // A null response gets a generic error. A response that reports failure shows
                    // the service's own Description.
                    if (registerResult != null)
                    {
                        if (registerResult.IsSuccess)
                        {
                            //start login 
                            var loginModel = new LoginModel
                            {
                                Email = this.Email,
                                Password = this.Password,
                                RememberMe = false
                            };
                            await DoLogin(loginModel);
                        }
                        else
                        {
                            await _userDialogs.AlertAsync(registerResult.Description, okText: "Tamam");
                        }
                    }
                    else
                    {
                        await _userDialogs.AlertAsync("Kayıt sırasında hata oluştu!", okText: "Tamam");
                    }
                }
                else
                {
                    await _userDialogs.AlertAsync(resultStatus.Description, okText: "Tamam");
                }
            }
        }

        #region ProjectRoles

        /// <summary>
        /// Backing field set in Prepare and read by DoRegister's phone check; the setter below
        /// notifies only on an actual change.
        /// </summary>
        private bool mobilePhoneIsRequired;
        public bool MobilePhoneIsRequired
        {
            get => mobilePhoneIsRequired;
            set
            {
                if (mobilePhoneIsRequired == value)
                    return;

                mobilePhoneIsRequired = value;
                RaisePropertyChanged(() => MobilePhoneIsRequired);
            }
        }

        /// <summary>
        /// Backing field set in Prepare; DoRegister uses it to decide whether a missing
        /// SelectedSchool is an error.
        /// </summary>
        private bool schoolIsRequired;
        public bool SchoolIsRequired
        {
            get => schoolIsRequired;
            set
            {
                if (schoolIsRequired == value)
                    return;

                schoolIsRequired = value;
                RaisePropertyChanged(() => SchoolIsRequired);
            }
        }

        #endregion
    }
}
