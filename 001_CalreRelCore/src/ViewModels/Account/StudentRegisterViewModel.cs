/*
 * View model for student self-registration. Initialize starts a background load of class groups
 * into Classes. SelectSchoolCommand opens a school picker and keeps what it returns. SaveCommand
 * checks the Student form and both selections, collecting every problem into one ResultStatus.
 * When nothing is wrong it copies the selected ids into Student, submits it to the
 * school-management service and closes the page with a toast. A failed save or failed checks show
 * an alert instead and keep the page open.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.About;

using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public class StudentRegisterViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IWorkContext _workContext;
        private readonly ISchoolManageService _schoolManageService;
        private readonly IAccountService _accountService;
        private StudentAddModel _student;
        private ObservableCollection<SelectListItem> _classes;
        private SelectListItem _selectedClass;
        private MvxNotifyTask _loadInitialDataTask;
        private SelectListItem _selectedSchool;

        public StudentRegisterViewModel(IMvxNavigationService navigationService,
            IWorkContext workContext,
            ISchoolManageService schoolManageService,
            IAccountService accountService)
        {
            _navigationService = navigationService;
            _workContext = workContext;
            _schoolManageService = schoolManageService;
            _accountService = accountService;
            // Student must never be null, because AddStudentsToClassRoom reads its fields without
            // a null check.
            Student=new StudentAddModel();
        }

        public StudentAddModel Student
        {
            get => _student;
            set
            {
                if (Equals(_student, value)) return;
                SetProperty(ref _student, value);
            }
        }

        public override Task Initialize()
        {
            // Initialize returns a finished task at once and does not wait for the load.
            // MvxNotifyTask captures the load's completion and any exception, and the view can
            // bind to LoadInitialDataTask to show that state.
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            return Task.FromResult(0);
        }

        public ObservableCollection<SelectListItem> Classes
        {
            get => _classes;
            set
            {
                if (Equals(_classes, value)) return;
                SetProperty(ref _classes, value);
            }
        }

        public SelectListItem SelectedClass
        {
            get => _selectedClass;
            set
            {
                if (Equals(_selectedClass, value)) return;
                SetProperty(ref _selectedClass, value);
            }
        }

        /// <summary>
        /// Each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => { await _navigationService.Close(this); });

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

        private async Task LoadInitialData() { Classes = await _accountService.GetClassGroupsId(); }

        public ICommand SelectSchoolCommand => new Command(async () =>
        {
            // Passes true to the picker and waits for its result. A null result, from closing the
            // picker without choosing, leaves the earlier school selection unchanged.
            var school = await _navigationService.Navigate<SchoolPickerViewModel,bool,SelectListItem>(true);
            if (school!=null)
            {
                SelectedSchool = school;
            }
        });

        public SelectListItem SelectedSchool
        {
            get => _selectedSchool;
            set
            {
                if (Equals(_selectedSchool, value)) return;
                SetProperty(ref _selectedSchool, value);
            }
        }

        public ICommand SaveCommand => new Command(async () => { await AddStudentsToClassRoom(); });

        /// <summary>
        /// Every check runs with no early exit, so the user sees all problems together. For
        /// example, an empty first name plus password "a" with confirmation "b" adds two errors.
        /// </summary>
        private async Task AddStudentsToClassRoom()
        {
            var status = new ResultStatus();
            if (string.IsNullOrEmpty(Student.FirstName))
            {
                status.AddError("İsim Girilmeli");
            }   if (string.IsNullOrEmpty(Student.LastName))
            {
                status.AddError("Soyadı Girilmeli");
            } if (string.IsNullOrEmpty(Student.StudentNumber))
            {
                status.AddError("Öğrenci numarası Girilmeli");
            }
            // When both passwords are empty they still count as equal at the next check, so only
            // this one error is added. Password "a" with an empty confirmation adds both this
            // error and the mismatch error.
            if (string.IsNullOrEmpty(Student.Password)|| string.IsNullOrEmpty(Student.ConfirmPassword))
            {
                status.AddError("Parola Girilmeli");
            }
            if (Student.Password!=Student.ConfirmPassword)
            {
                status.AddError("Parolalar uyuşmuyor");
            }

            if (SelectedSchool==null)
            {
                status.AddError("Okul Seçilmeli");
            }
            else
            {
                // The chosen ids are written into Student during the checks, even if other checks
                // fail. A later retry overwrites them with the current selection.
                Student.SchoolId = SelectedSchool.IntValue;
            }
            if (SelectedClass == null)
            {
                status.AddError("Sınıf Seçilmeli");
            }
            else
            {
                Student.ClassId = SelectedClass.IntValue;
            }

            if (status.IsSuccess)
            {
                // The using block disposes the loading dialog on every way out, including the
                // early return after a successful save.
                using (var loading =  UserDialogs.Instance.Loading("Kaydınız Yapılıyor "))
                {
                    var result = await _schoolManageService.RegisterStudent(Student);
                    if (result.IsSuccess)
                    {
                        // The toast is queued as a continuation, so it appears only after the
                        // close has finished and the page is gone.
                        await _navigationService.Close(this).ContinueWith(res=>UserDialogs.Instance.Toast(result.Description));
                        
                        return;
                    }
                    // A failed service result leaves the page open with the entered data, so the
                    // user can correct it and save again.
                    await UserDialogs.Instance.AlertAsync(result.Description, okText: "Tamam");
                }
            }
            else
            {
                // Shows the collected validation messages. The form is not submitted.
                await UserDialogs.Instance.AlertAsync(status.Description, okText: "Tamam");
            }

        }
    }
}
