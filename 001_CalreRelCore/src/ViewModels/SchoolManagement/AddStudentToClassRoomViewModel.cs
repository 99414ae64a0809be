/*
 * Collects a new student's details for one classroom, checks them locally and submits them through
 * the school management service. Prepare turns the navigation parameter into the classroom id on a
 * fresh model, which the view then fills in. The save command runs the checks, calls the service
 * under a loading dialog, and either closes this view or shows the service's description. Other
 * code can listen for an "AddStudentToClassRoom" message that carries true or false for the
 * outcome.
 */
using CalreRel.Core.Models;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;
using MvvmCross.Navigation;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace CalreRel.Core.ViewModels.SchoolManagement
{
    public class AddStudentToClassRoomViewModel : BaseViewModel<int>
    {
        private ISchoolManageService _schoolManageService;


        public AddStudentToClassRoomViewModel(IMvxNavigationService navigationService, IWorkContext workContext, ISchoolManageService schoolManageService)
        {
            _navigationService = navigationService;
            _workContext = workContext;
            _schoolManageService = schoolManageService;
        }


        public override void Prepare(int param)
        {
            // Any earlier model is replaced, so param 7 gives a blank model with ClassRoomId 7.
            Student = new StudentAddModel
            {
                ClassRoomId = param
            };
        }
        private StudentAddModel _student;
        public StudentAddModel Student
        {
            get => _student;
            set
            {
                if (Equals(_student, value))
                {
                    return;
                }

                SetProperty(ref _student, value);
            }
        }

        public override Task Initialize()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public ICommand CloseCommand => new Command(OnClose);

        public ICommand SaveCommand => new Command(OnSave);

        private async Task AddStudentsToClassRoom()
        {
            var ResultStatus = new ResultStatus();
            if (string.IsNullOrEmpty(Student.FirstName))
            {
                ResultStatus.AddError("Öğrenci Adı Girilmedi");
            }
            if (string.IsNullOrEmpty(Student.LastName))
            {
                ResultStatus.AddError("Öğrenci Soyadı Girilmedi");
            }
            if (string.IsNullOrEmpty(Student.StudentNumber))
            {
                ResultStatus.AddError("Öğrenci numarası girilmedi");
            }
            // This check and the mismatch check below are separate, so Password "a" with an empty
            // ConfirmPassword adds both errors.
            if (string.IsNullOrEmpty(Student.Password) || string.IsNullOrEmpty(Student.ConfirmPassword))
            {
                ResultStatus.AddError("Parola girilmedi");
            }
            if (Student.Password != Student.ConfirmPassword)
            {
                ResultStatus.AddError("Parolalar uyuşmuyor");
            }

            // Every check runs before this point, so the alert further down can show all the
            // messages added to the status, not just the first one.
            if (ResultStatus.IsSuccess)
            {
                using (UserDialogs.Instance.Loading("Öğrenci Sınıfa Ekleniyor"))
                {
                    var result = await _schoolManageService.AddStudentToClassRoom(Student);
                    if (result.IsSuccess)
                    {
                        MessagingCenter.Instance.Send(new BoolMessage(true), "AddStudentToClassRoom");
                        await _navigationService.Close(this);
                    }
                    else
                    {
                        // The alert below is awaited inside the using block, so the loading dialog
                        // stays open until the user dismisses it.
                        MessagingCenter.Instance.Send(new BoolMessage(false), "AddStudentToClassRoom");
                        await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                    }
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(ResultStatus.Description, null, "Tamam");
            }
        }

            #region Button Click Handlers

            /// <summary>
            /// These are async void, so no caller receives exceptions thrown by Close or the save.
            /// </summary>
            async void OnClose() => await _navigationService.Close(this);
            async void OnSave() => await AddStudentsToClassRoom();

            #endregion
    }
}
