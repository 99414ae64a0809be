/*
 * Drives a registration form: Prepare copies the email, names and project role handed in, and
 * Initialize disables the district and school pickers and starts loading provinces. Picking a
 * province loads its districts and enables the district picker, and picking a district does the
 * same for schools. RegisterCommand runs DoRegister only when email and password are filled.
 * DoRegister validates the fields, sends a RegisterModel to the account service and, on success,
 * logs in through DoLogin with the same email and password. Every failure is shown to the user as
 * an alert dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Helper;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Rest;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    /// <summary>
    /// The generic argument RegisterModel is the type of object Prepare receives when this view
    /// model is navigated to.
    /// </summary>
    public class RegisterViewModel : BaseViewModel<RegisterModel>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly IWorkContext _workContext;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// The four services are stored as given and are not checked for null here; every later
        /// network call, dialog and navigation goes through them.
        /// </summary>
        public RegisterViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext, IUserDialogs userDialogs)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Only Email, FirstName, LastName and ProjectRole are copied, so password, phone and
        /// school fields start empty. A null argument throws here.
        /// </summary>
        public override void Prepare(RegisterModel registerModel)
        {
            Email = registerModel.Email;
            FirstName = registerModel.FirstName;
            LastName = registerModel.LastName;
            ProjectRole = registerModel.ProjectRole;
        }

        private string _email;

        public string Email
        {
            get => _email;
            set
            {
                // The static string.Equals treats two nulls as equal, so clearing an already empty
                // field returns early without raising PropertyChanged; the other setters follow
                // the same early-return pattern.
                if (string.Equals(_email, value))
                    return;

                SetProperty(ref _email, value);
            }
        }

        private string _password;

        public string Password
        {
            get => _password;
            set
            {
                if (string.Equals(_password, value))
                    return;

                SetProperty(ref _password, value);
            }
        }

        private string _confirmPassword;

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (string.Equals(_confirmPassword, value))
                    return;

                SetProperty(ref _confirmPassword, value);
            }
        }
        
        private string _firstName;
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (string.Equals(_firstName, value))
                    return;

                SetProperty(ref _firstName, value);
            }
        }
        
        private string _lastName;
        public string LastName
        {
            get => _lastName;
            set
            {
                if (string.Equals(_lastName, value))
                    return;

                SetProperty(ref _lastName, value);
            }
        }

        private string _mobilePhone;
        public string MobilePhone
        {
            get => _mobilePhone;
            set
            {
                if (string.Equals(_mobilePhone, value))
                    return;

                SetProperty(ref _mobilePhone, value);
            }
        }
        
        private bool _mailActive;

        public bool MailActive
        {
            get => _mailActive;
            set
            {
                if (_mailActive == value)
                    return;

                SetProperty(ref _mailActive, value);
                // MailActiveChanged builds a new Command on every read, so raising its change
                // makes bound views fetch a fresh command instance.
                RaisePropertyChanged(() => MailActiveChanged);
            }
        }
        
        private bool _isApprovedKVKK;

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

        /// <summary>
        /// ProjectRole is never edited in this class; it comes from Prepare and is passed through
        /// unchanged into the RegisterModel sent by DoRegister.
        /// </summary>
        private ProjectRoles _projectRole;
        public ProjectRoles ProjectRole
        {
            get => _projectRole;
            set
            {
                if (_projectRole == value)
                    return;

                SetProperty(ref _projectRole, value);
            }
        }

        private SelectListItem _selectedUserGroup;
        public SelectListItem SelectedUserGroup
        {
            get => _selectedUserGroup;
            set
            {
                if (Equals(_selectedUserGroup, value))
                    return;

                SetProperty(ref _selectedUserGroup, value);
            }
        }

        private ObservableCollection<SelectListItem> _userGroups;
        public ObservableCollection<SelectListItem> UserGroups
        {
            get => _userGroups;
            set
            {
                if (Equals(UserGroups, value))
                    return;

                SetProperty(ref _userGroups, value);
            }
        }
        
        private ObservableCollection<SelectListItem> _provinces;
        public ObservableCollection<SelectListItem> Provinces
        {
            get => _provinces;
            set
            {
                if (Equals(Provinces, value))
                    return;

                SetProperty(ref _provinces, value);
            }
        }
        
        private SelectListItem _selectedProvince;
        public SelectListItem SelectedProvince
        {
            get => _selectedProvince;
            set
            {
                if (Equals(_selectedProvince, value))
                    return;

                // The district request is started without being awaited, so the picker is enabled
                // at once and Districts fills in later when the service returns.
                SetProperty(ref _selectedProvince, value);

                //Get districts of the selected province
                _ = GetDistricts();
                DistrictPickerEnabled = true;
            }
        }

        /// <summary>
        /// Reads SelectedProvince.IntValue, so it relies on a province having been set; the whole
        /// Districts collection is replaced, and its setter raises the change.
        /// </summary>
        private async Task GetDistricts()
        {
            Districts = await _accountService.GetDistricts(SelectedProvince.IntValue);
        }
        
        
        private bool _districtPickerEnabled;

        public bool DistrictPickerEnabled
        {
            get => _districtPickerEnabled;
            set
            {
                if (_districtPickerEnabled == value)
                    return;

                SetProperty(ref _districtPickerEnabled, value);
            }
        }
        
        private SelectListItem _selectedDistrict;
        public SelectListItem SelectedDistrict
        {
            get => _selectedDistrict;
            set
            {
                if (Equals(_selectedDistrict, value))
                    return;

                // Works like SelectedProvince: school loading starts unawaited, and the school
                // picker is enabled before the list arrives.
                SetProperty(ref _selectedDistrict, value);

                //Get schools of the selected district
                _ = GetSchools();
                SchoolPickerEnabled = true;
            }
        }

        /// <summary>
        /// Uses the selected district's IntValue as the key and replaces the whole Schools
        /// collection with the service result.
        /// </summary>
        private async Task GetSchools()
        {
            Schools = await _accountService.GetSchools(SelectedDistrict.IntValue);
        }

        private ObservableCollection<SelectListItem> _districts;
        public ObservableCollection<SelectListItem> Districts
        {
            get => _districts;
            set
            {
                if (Equals(Districts, value))
                    return;

                SetProperty(ref _districts, value);
            }
        }
        
        private bool _schoolPickerEnabled;

        public bool SchoolPickerEnabled
        {
            get => _schoolPickerEnabled;
            set
            {
                if (_schoolPickerEnabled == value)
                    return;

                SetProperty(ref _schoolPickerEnabled, value);
            }
        }
        
        private bool _mySchoolIsNotInList;

        public bool MySchoolIsNotInList
        {
            get => _mySchoolIsNotInList;
            set
            {
                if (_mySchoolIsNotInList == value)
                    return;

                SetProperty(ref _mySchoolIsNotInList, value);
                // Raises a change for ChechedChanged, which returns a new Command on each read, so
                // bindings pick up a fresh instance after every toggle.
                RaisePropertyChanged(() => ChechedChanged);
            }
        }

        /// <summary>
        /// Each execution flips MySchoolIsNotInList, which in DoRegister decides whether the typed
        /// SchoolName or the picked SelectedSchool is used.
        /// </summary>
        public ICommand ChechedChanged =>
            new Command(() => { MySchoolIsNotInList = !MySchoolIsNotInList; });

        public ICommand MailActiveChanged =>
            new Command(() => MailActive = !MailActive);

        public ICommand IsApprovedKVKKChanged =>
            new Command(() => IsApprovedKVKK = !IsApprovedKVKK);
        
        /// <summary>
        /// Opening the information page marks IsApprovedKVKK as true before navigating, so viewing
        /// the page counts as approval even if the user leaves it at once.
        /// </summary>
        public ICommand OpenKVKKPageCommand =>
            new Command(async () =>
            {
                IsApprovedKVKK = true;
                
                // The page opens inside the app's browser view model with the address bar hidden.
                var args = new BrowserModel
                {
                    Title = "KVKK Bilgilendirme Metni",
                    Uri = Constants.KVKKPage,
                    HideAddressBar = true
                };
                await _navigationService.Navigate<Browser.BrowserViewModel, BrowserModel>(args);
            });

        private string _schoolName;
        public string SchoolName
        {
            get => _schoolName;
            set
            {
                if (string.Equals(_schoolName, value))
                    return;

                SetProperty(ref _schoolName, value);
            }
        }

        private SelectListItem _selectedSchool;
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
        
        private ObservableCollection<SelectListItem> _schools;
        public ObservableCollection<SelectListItem> Schools
        {
            get => _schools;
            set
            {
                if (Equals(Schools, value))
                    return;

                SetProperty(ref _schools, value);
            }
        }

        /// <summary>
        /// The pickers are disabled before anything loads, and the province load runs inside an
        /// MvxNotifyTask so the view can bind to its progress and errors. Initialize itself returns
        /// an already completed task.
        /// </summary>
        public override Task Initialize()
        {
            DistrictPickerEnabled = false;
            SchoolPickerEnabled = false;
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            return Task.FromResult(0);
        }

        private MvxNotifyTask _loadInitialDataTask;

        /// <summary>
        /// The setter is private and has no SetProperty call, so it raises the change by hand; only
        /// Initialize assigns it.
        /// </summary>
        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                    return;

                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }
        
        private async Task LoadInitialData()
        {
            Provinces = await _accountService.GetProvinces();
        }

        private MvxNotifyTask _registerTask;

        public MvxNotifyTask RegisterTask
        {
            get => _registerTask;
            private set
            {
                if (Equals(_registerTask, value))
                    return;

                _registerTask = value;
                RaisePropertyChanged(() => RegisterTask);
            }
        }

        /// <summary>
        /// If email or password is empty the command does nothing and shows no alert; DoRegister
        /// repeats the email check.
        /// </summary>
        public ICommand RegisterCommand =>
            new Command(async () =>
            {
                if (!string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password))
                {
                    RegisterTask = MvxNotifyTask.Create(DoRegister);
                    // The RegisterTask setter has already raised this change, so bound views are
                    // notified a second time here.
                    await RaisePropertyChanged(() => RegisterTask);
                }
            });

        /// <summary>
        /// Runs after a successful registration. A non-empty access_token counts as success: the
        /// user is saved, then sent to the main page when they belong to at least one user group,
        /// otherwise to ChangeClassViewModel. Any other result shows the returned error text in an
        /// alert.
        /// </summary>
        private async Task DoLogin(LoginModel loginModel)
        {
            // The loading dialog stays open until the using block ends, which is after the
            // navigation or the alert has been awaited.
            using (_userDialogs.Loading(T("loginpagemodel_loading_dologin"), null, null, true))
            {
                // The remembered login is cleared before signing in, which matches the RememberMe
                // = false sent by DoRegister.
                Settings.RememberedLoginModel = null;

                var loginResult = await _accountService.DoLoginAsync(loginModel);
                if (!string.IsNullOrEmpty(loginResult.access_token))
                {
                    _workContext.SaveCurrentUser(loginResult, true);

                    if (_workContext.CurrentUser.UserGroups != null && _workContext.CurrentUser.UserGroups.Any())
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
                    await _userDialogs.AlertAsync(T("loginpagemodel_alert_loginerror", loginResult.error), null, "Tamam");
                }
            }
        }

        /// <summary>
        /// Each failing check calls AddError on one ResultStatus, so a single pass can collect
        /// several errors, and only rs.IsSuccess decides whether the request is sent.
        /// </summary>
        private async Task DoRegister()
        {
            using (_userDialogs.Loading("Kayıt işlemi gerçekleştiriliyor", null, null, true))
            {
                var rs = new ResultStatus();
                if (string.IsNullOrEmpty(Email))
                    rs.AddError("E-Posta adresi boş bırakılamaz");

                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                    rs.AddError("İsim veya soyisim boş bırakılamaz");

                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword))
                    rs.AddError("Parola boş bırakılamaz");

                // A plain reference-or-value string comparison, so null and "" count as different.
                // For example, Password "abc" with ConfirmPassword null adds both the
                // empty-password error and this mismatch error.
                if (Password != ConfirmPassword)
                    rs.AddError("Parolalar uyuşmuyor");

                // The phone number is required only when Settings.MobilePhoneIsRequired is set;
                // otherwise an empty MobilePhone is sent as it is.
                if (Settings.MobilePhoneIsRequired && string.IsNullOrEmpty(MobilePhone))
                    rs.AddError("Telefon numarası boş bırakılamaz");

                // The two school sources exclude each other: with the not-in-list box checked, the
                // picked school is cleared, and otherwise the typed name is cleared. Either field
                // is cleared even when validation later fails.
                if (MySchoolIsNotInList)
                {
                    SelectedSchool = null;
                    if (Settings.SchoolIsRequired && string.IsNullOrEmpty(SchoolName))
                        rs.AddError("Okul boş bırakılamaz");
                }
                else
                {
                    SchoolName = null;
                    if (Settings.SchoolIsRequired && SelectedSchool == null)
                        rs.AddError("Okul seçilmedi");
                }
                    
                if (rs.IsSuccess)
                {
                    // SchoolId and DistrictId become null when nothing was picked. The province is
                    // not sent; only the district and school ids are.
                    var model = new RegisterModel
                    {
                        Email = Email,
                        FirstName = FirstName,
                        LastName = LastName,
                        Password = Password,
                        ConfirmPassword = ConfirmPassword,
                        MySchoolIsNotInList = MySchoolIsNotInList,
                        SchoolId = SelectedSchool?.IntValue,
                        DistrictId = SelectedDistrict?.IntValue,
                        SchoolName = SchoolName,
                        MobilePhone = MobilePhone,
                        MailActive = MailActive,
                        IsApprovedKVKK = IsApprovedKVKK,
                        ProjectRole = ProjectRole
                    };

                    ResultStatus response = await _accountService.DoRegister(model);

                    // There are three outcomes: a null response gets a generic alert, a failed
                    // response shows the service's Description, and a success moves on to the
                    // automatic login.
                    if (response != null)
                    {
                        if (response.IsSuccess)
                        {
                            // The login reuses the email and password just registered, so the user
                            // does not have to type them again.
                            var loginModel = new LoginModel
                            {
                                Email = Email,
                                Password = Password,
                                RememberMe = false
                            };
                            await DoLogin(loginModel);
                        }
                        else
                        {
                            await _userDialogs.AlertAsync(response.Description, null, "Tamam");
                        }
                    } 
                    else
                    {
                        await _userDialogs.AlertAsync("Kayıt sırasında hata oluştu!", null, "Tamam");
                    }
                }
                else
                {
                    // rs.Description is shown as the alert text when any validation check has
                    // added an error, and no request is sent to the service.
                    await _userDialogs.AlertAsync(rs.Description, null, "Tamam");
                }
            }
        }
    }
}
