/*
 * Backs a student login screen with two login paths: email alone, or a school plus student number.
 * Prepare takes the student number passed in and shows the first tab. Initialize then starts
 * LoadInitialData, which refills the fields from Settings.RememberedLoginModel if one is stored.
 * LoginCommand checks the inputs and calls DoLogin, which for the school path first resolves the
 * student through StudentLogin. DoStudentLogin then builds the final LoginModel, stores or clears
 * the remembered copy, calls DoLoginAsync, and on receiving a token saves the user and navigates
 * onward.
 */
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Main;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public partial class StudentLoginViewModel : BaseViewModel<LoginModel>
    {
        private IAccountService _accountService;
        private string _email;
        private MvxNotifyTask _loadInitialDataTask;
        private string _password;
        private bool _rememberMe;
        /// <summary>
        /// Set only through SelectSchoolCommand or by LoadInitialData; its IntValue is sent to
        /// StudentLogin on the school path.
        /// </summary>
        private SelectListItem _selectedSchool;
        private string _studentNumber;
        private bool _tab1Visible;
        private bool _tab2Visible;


        public StudentLoginViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
        }

        /// <summary>
        /// In the MvvmCross lifecycle Prepare runs before Initialize, so a student number given
        /// here is overwritten if LoadInitialData finds a remembered model.
        /// </summary>
        public override void Prepare(LoginModel loginModel)
        {
            StudentNumber = loginModel.StudentNumber;
            Tab1Visible = true;
        }

        /// <summary>
        /// Returns at once; wrapping LoadInitialData in MvxNotifyTask lets the view bind to its
        /// progress and keeps its exceptions from escaping to the caller.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            return Task.FromResult(0);
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set => SetProperty(ref _loadInitialDataTask, value);
        }

        private Task LoadInitialData()
        {
            // Defaults to true when nothing is remembered; a stored model replaces it with its own
            // flag below.
            RememberMe = true;

            LoginModel loginModel = Settings.RememberedLoginModel;

            if (loginModel == null)
                return Task.CompletedTask;

            StudentNumber = loginModel.StudentNumber;
            Password = loginModel.Password;
            RememberMe = loginModel.RememberMe;
            // Email is not restored, so a remembered login always refills the school and student
            // number path.
            SelectedSchool = loginModel.School;

            return Task.CompletedTask;
        }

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

        public string StudentNumber
        {
            get => _studentNumber;
            set
            {
                if (string.Equals(_studentNumber, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _studentNumber, value);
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
                // Each command getter builds a new instance, so raising these makes bound views
                // fetch fresh commands after the flag changes.
                RaisePropertyChanged(() => ChangeRememberMeCommand);
                RaisePropertyChanged(() => RememberMeSwitchCommand);
            }
        }

        /// <summary>
        /// Toggles RememberMe exactly as RememberMeSwitchCommand does.
        /// </summary>
        public ICommand ChangeRememberMeCommand
        {
            get
            {
                return new Command(() =>
                {
                    RememberMe = !RememberMe;
                });
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Password is checked first for both paths. A filled Email skips the school
                    // and number checks; for example, Email set with no school goes straight to
                    // DoLogin.
                    if (string.IsNullOrEmpty(Password))
                    {
                        UserDialogs.Instance.Alert("Parola girilmeli.");
                    }
                    else if (string.IsNullOrEmpty(Email))
                    {
                        if (SelectedSchool == null)
                            UserDialogs.Instance.Alert("Okul seçilmeli.");
                        else if (string.IsNullOrEmpty(StudentNumber))
                            UserDialogs.Instance.Alert("Öğrenci Numarası girilmeli.");
                        else
                            await DoLogin();
                    }
                    else
                    {
                        await DoLogin();
                    }
                });
            }
        }

        public ICommand RegisterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await _navigationService.Navigate<StudentRegisterViewModel>();
                });
            }
        }

        public ICommand SolutionsPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await _navigationService.Navigate<SolutionListViewModel>();
                });
            }
        }

        public ICommand RememberMeSwitchCommand
        {
            get
            {
                return new Command(() =>
                {
                    RememberMe = !RememberMe;
                });
            }
        }

        public ICommand PasswordRecoveryRequestPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await _navigationService.Navigate<PasswordRecoveryRequestViewModel>();
                });
            }
        }

        public ICommand SelectSchoolCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Opens the picker with true and awaits the item it returns; a null result
                    // keeps the current selection.
                    SelectListItem school = await _navigationService.Navigate<SchoolPickerViewModel, bool, SelectListItem>(true);
                    if (school != null)
                    {
                        SelectedSchool = school;
                    }
                });
            }
        }

        public SelectListItem SelectedSchool
        {
            get
            {
                return _selectedSchool;
            }
            set
            {
                if (Equals(_selectedSchool, value))
                    return;
                SetProperty(ref _selectedSchool, value);
            }
        }

        private async Task DoLogin()
        {
            // The loading dialog is disposed when the using block ends, whether the login
            // succeeds, fails or throws.
            using (UserDialogs.Instance.Loading(T("loginpagemodel_loading_dologin")))
            {

                if (!string.IsNullOrEmpty(Email))
                {
                    //Student login without school and ogrenci no
                    await DoStudentLogin(new LoginModel() { Email = Email });
                }
                else
                {
                    //Student Login with school and ogrenci no
                    ResultStatus result = await _accountService.StudentLogin(StudentNumber, SelectedSchool.IntValue);
                    // On failure the service's Description is shown and DoStudentLogin is not
                    // reached, so nothing is remembered or saved.
                    if (result.IsSuccess)
                    {
                        // ExtraData has no fixed type here; DoStudentLogin converts it into a
                        // LoginModel.
                        await DoStudentLogin(result.ExtraData);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(result.Description);
                    }
                }

            }
        }

        /// <summary>
        /// Receives either a LoginModel holding only an email or the ExtraData from StudentLogin,
        /// and reads just its Email.
        /// </summary>
        private async Task DoStudentLogin(object res)
        {
            MvvmCross.Base.IMvxJsonConverter jsonConverter = Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxJsonConverter>();
            // Serializing and then deserializing turns an arbitrary object into a LoginModel by
            // matching property names.
            LoginModel loginModel = jsonConverter.DeserializeObject<LoginModel>(jsonConverter.SerializeObject(res));
            // Everything except Email comes from the current fields, so the password and school
            // the user entered are what get sent and remembered.
            loginModel = new LoginModel() { StudentNumber = StudentNumber, Email = loginModel.Email, Password = Password, RememberMe = RememberMe, School = SelectedSchool };

            // Storing null clears any earlier remembered login once the user turns RememberMe off.
            // When it is on, the stored copy includes the password.
            Settings.RememberedLoginModel = RememberMe ? loginModel : null;

            LoginResult result = await _accountService.DoLoginAsync(loginModel);

            // Success is judged only by a non-empty access token; the error field is shown
            // otherwise.
            if (!string.IsNullOrEmpty(result.access_token))
            {
                _workContext.SaveCurrentUser(result);

                // A user with at least one group goes to MainViewModel with true; a user with none
                // goes to ChangeClassViewModel.
                if (_workContext.CurrentUser.UserGroups.Any())
                    await _navigationService.Navigate<MainViewModel, bool>(true).ContinueWith((r) =>
                    {
                        return Task.CompletedTask;

                    });
                else
                    await _navigationService.Navigate<ChangeClassViewModel>().ContinueWith((r) =>
                    {
                        return Task.CompletedTask;

                    });
            }
            else
            {
                // T receives the key and result.error; no navigation happens and the user stays on
                // this screen.
                await UserDialogs.Instance.AlertAsync(T("loginpagemodel_alert_loginerror", result.error)).ContinueWith((r) =>
                {
                    return Task.CompletedTask;

                });

            }
        }

        public bool Tab1Visible
        {
            get => _tab1Visible;
            set
            {
                if (_tab1Visible == value)
                    return;
                SetProperty(ref _tab1Visible, value);
            }
        }

        public bool Tab2Visible
        {
            get => _tab2Visible;
            set
            {
                if (_tab2Visible == value)
                    return;
                SetProperty(ref _tab2Visible, value);
            }
        }

        public ICommand TabTappedCommand
        {
            get
            {
                // A tapped value of 1 shows tab one, and any other value shows tab two, so exactly
                // one tab is visible after each tap.
                return new Command<int>(val =>
                {
                    if (val == 1)
                    {
                        Tab1Visible = true;
                        Tab2Visible = false;
                    }
                    else
                    {
                        Tab1Visible = false;
                        Tab2Visible = true;
                    }
                });
            }
        }
    }
}
