/*
 * Shows one classroom and lets the user manage its students. Prepare stores the classroom id, and
 * Initialize loads the classroom from the school management service. The ClassRoom setter then
 * derives IsNotFound and clears IsRefreshing. The commands open the scan, results, and add-student
 * screens, or remove a student after the user confirms. A successful removal, a successful add, or
 * the fetch command each call FetchClassRoom again to reload the data.
 */
using System;
using System.Windows.Input;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.MobilOptik.Params;
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Models.UserStatistics.Params;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.BatchScan;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;

namespace CalreRel.Core.ViewModels.SchoolManagement
{
    public class ClassRoomDetailViewModel : BaseViewModel<int>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ISchoolManageService _schoolManageService;
        /// <summary>
        /// Every service call and navigation in this class passes this id, so it must be set before
        /// any fetch runs.
        /// </summary>
        private int _classRoomId;
        private bool _isRefreshing;
        private bool _isNotFound;
        private ClassRoomModel _classRoom;

        public ClassRoomDetailViewModel(IMvxNavigationService navigationService,
            ISchoolManageService schoolManageService)
        {
            _navigationService = navigationService;
            _schoolManageService = schoolManageService;
        }
        public int ClassRoomId
        {
            get => _classRoomId;
            set
            {
                if (_classRoomId == value) return;
                _classRoomId = value;
                RaisePropertyChanged(() => ClassRoomId);
            }
        }


        /// <summary>
        /// MvvmCross calls Prepare before Initialize, which is why the id is already set when the
        /// first FetchClassRoom runs.
        /// </summary>
        public override void Prepare(int parameter)
        {
            ClassRoomId = parameter;
        }

        public async override Task Initialize()
        {
            await FetchClassRoom();
        }


        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                SetProperty(ref _isRefreshing, value);
            }
        }


        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value) return;
                SetProperty(ref _isNotFound, value);
            }
        }


        public ClassRoomModel ClassRoom
        {
            get => _classRoom;
            set
            {
                if (Equals(_classRoom, value)) return;
                SetProperty(ref _classRoom, value);

                // For example, a classroom whose Students list is null or has zero items makes
                // IsNotFound true.
                IsNotFound = value.Students == null || !value.Students.Any();

                // Refreshing ends only when a different classroom value is assigned. If the new
                // value Equals the current one, the early return leaves IsRefreshing as it was.
                IsRefreshing = false;
            }
        }



        public ICommand ScanStudentFormCommand
        {
            // Each read of this property builds a new Command. The tapped student arrives as the
            // command parameter.
            get => new Command<ClassRoomUser>(async student =>
            {
                // StudentName joins the name and the student number with a hyphen, so name "A" and
                // number 12 give "A-12".
                var param = new BatchOptikParam()
                {
                    StudentId = student.UserId,
                    ClassRoomId = ClassRoomId,
                    StudentName = student.Name + "-" + (student.StudentNumber)
                };
                await _navigationService.Navigate<BatchOptikViewModel, BatchOptikParam>(param);
            });
        }



        public ICommand RemoveStudentFromClassRoomCommand
        {
            get => new Command<ClassRoomUser>(async student =>
            {
                var confirmResult = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                {
                    Message = "Bu öğrenciyi bu sınıftan silmek istediğinize emin misiniz?",
                    OkText = T("common_yes"),
                    CancelText = T("common_no")
                });
                // If the user declines, nothing is sent to the service and no toast appears.
                if (!confirmResult)
                    return;

                var delres = await _schoolManageService.RemoveStudentFromClassRoom(ClassRoomId, student.UserId);
                // The list is reloaded only on success, but the service's Description is shown as
                // a toast in both cases.
                if (delres.IsSuccess)
                {
                    await FetchClassRoom();
                }

                UserDialogs.Instance.Toast(delres.Description);
            });
        }


        public ICommand AddStudentToClassRoomCommand
        {
            get => new MvvmHelpers.Commands.Command(async () =>
            {
                // The subscription is made before the action sheet opens, so a BoolMessage sent
                // under this key by either add screen is caught. It unsubscribes after the first
                // message, whatever its IsSuccess, so each run of the command listens for one
                // result.
                MessagingCenter.Subscribe<BoolMessage>(this, "AddStudentToClassRoom", async sender =>
                {
                    if (sender.IsSuccess)
                    {
                        await FetchClassRoom();
                    }

                    MessagingCenter.Unsubscribe<BoolMessage>(this, "AddStudentToClassRoom");
                });

                var textConfig = new ActionSheetConfig()
                    .SetTitle("Öğrenci Ekleme Tipi")
                    .Add("Mevcut Öğrencilerden Seç", async () =>
                    {
                        // The loading dialog is disposed when the using block ends, which is after
                        // the awaited navigation task completes.
                        using (UserDialogs.Instance.Loading("Yükleniyor")) // <- dispose after completion
                        {
                            await _navigationService.Navigate<SelectStudentToClassRoomViewModel, int>(ClassRoomId);
                        }
                    })
                    .Add("Yeni Öğrenci Ekle", async () =>
                    {
                        await _navigationService.Navigate<AddStudentToClassRoomViewModel, int>(ClassRoomId);
                    })
                    .SetCancel("İptal");
                UserDialogs.Instance.ActionSheet(textConfig);
            });
        }




        /// <summary>
        /// Only the student's UserId is passed, so the results screen identifies the user by that
        /// id alone.
        /// </summary>
        public ICommand ToStudetnResultsCommand
        {
            get => new Command<ClassRoomUser>(async student =>
            {
                await _navigationService.Navigate<UserResultsViewModel, UserResultsParam>(
                    new UserResultsParam() { UserId = student.UserId });

            });
        }



        /// <summary>
        /// Reloads the classroom on demand with the same fetch used by Initialize and the student
        /// commands.
        /// </summary>
        public ICommand FetchClassRoomCommand
        {
            get => new Command(async () =>
            {
                await FetchClassRoom();

            });
        }


        /// <summary>
        /// ClassRoom always receives a value here: either the fetched model, or a new empty
        /// ClassRoomModel when the result is null or the call fails.
        /// </summary>
        private async Task FetchClassRoom()
        {
            try
            {
                await _schoolManageService.GetUserClassRoom(ClassRoomId)
                    .ContinueWith(res =>
                    {
                        // If the service task faulted or was cancelled, reading Result throws
                        // inside the continuation. The await then rethrows that exception, and the
                        // catch below assigns an empty model.
                        if (!res.IsCompleted || res.Result == null)
                        {
                            ClassRoom = new ClassRoomModel();
                            return;
                        }

                        ClassRoom = res.Result;
                    });
            }
            catch (Exception)
            {
                ClassRoom = new ClassRoomModel();
            }
        }
    }
}
