/*
 * Lists the students for one exam, either those of one classroom or, when ClassRoomId is 0, those
 * of the school in no classroom, and lets the user filter them by name and open scan or result
 * pages. MvvmCross calls Prepare before Initialize, so Param is set by the time the first fetch
 * reads its ids. Each fetch sorts the students by name and stores them in AllStudents, the
 * unfiltered master list. Changing FilterString runs Search, which derives the bound Students list
 * from AllStudents. Selecting a student runs StudentSelectedCommand, and an ExamResultSaved
 * message from the scan flow triggers a refetch.
 */
using MvvmCross.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.ViewModels;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.Models.BatchScan;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.ViewModels.SchoolManagement;
using CalreRel.Core.Models.MobilOptik.Params;
using CalreRel.Core.Messenger;

namespace CalreRel.Core.ViewModels.BatchScan
{
    public class BatchScanUsersViewModel : BaseViewModel<BatchScanUsersParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBatchScanService _batchScanService;
        private BatchScanUsersParam _param;
        private bool _isRefreshing;
        private string _filterString;
        private bool _isNotFound;
        /// <summary>
        /// The list the view shows; after a fetch, or with no filter text, it is the same instance
        /// as _allStudents.
        /// </summary>
        private List<BathcScanUserModel> _students;
        private BathcScanUserModel _selectedStudent;

        public BatchScanUsersViewModel(IMvxNavigationService navigationService,
            IBatchScanService batchScanService) : base()
        {
            // Starts empty so that Search before the first fetch finishes yields an empty list
            // rather than null.
            _allStudents = new List<BathcScanUserModel>();
            _navigationService = navigationService;
            _batchScanService = batchScanService;
        }

        #region Properties

        public BatchScanUsersParam Param
        {
            get { return _param; }
            set
            {
                if (Equals(_param, value))
                    return;
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        public override void Prepare(BatchScanUsersParam param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            await FetchClassRoomUsers();
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        public string FilterString
        {
            get
            {
                return _filterString;
            }
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                    return;

                // The new text is stored before Search runs because Search reads it back through
                // FilterString.
                SetProperty(ref _filterString, value);
                Search();
            }
        }

        public bool IsNotFound
        {
            get
            {
                return _isNotFound;
            }
            set
            {
                if (_isNotFound == value)
                    return;

                SetProperty(ref _isNotFound, value);
            }
        }

        private List<BathcScanUserModel> _allStudents;
        /// <summary>
        /// Search never changes this list; it only derives Students from it.
        /// </summary>
        private List<BathcScanUserModel> AllStudents
        {
            get { return _allStudents; }
            set
            {
                if (Equals(_allStudents, value))
                    return; _allStudents = value;
                RaisePropertyChanged(() => AllStudents);
            }
        }

        public List<BathcScanUserModel> Students
        {
            get
            {
                return _students;

            }
            set
            {
                // Any list set, even the one already shown, ends the refresh indicator, so Search
                // need not clear it itself.
                IsRefreshing = false;
                if (Equals(_students, value))
                    return;

                SetProperty(ref _students, value);
            }
        }

        public BathcScanUserModel SelectedStudent
        {
            get { return _selectedStudent; }
            set
            {
                if (Equals(_selectedStudent, value))
                    return;

                _selectedStudent = value;
                RaisePropertyChanged(() => SelectedStudent);

                // Null is the cleared state, so returning here stops the reset below from running
                // the command again.
                if (_selectedStudent == null)
                    return;
                // The command starts async work without awaiting it, so the selection is reset at
                // once. The reset re-enters this setter and stops at the null check, and tapping
                // the same student again then counts as a change.
                StudentSelectedCommand.Execute(_selectedStudent);
                SelectedStudent = null;
            }
        }

        #endregion

        #region Commands

        public System.Windows.Input.ICommand StudentSelectedCommand
        {
            get
            {
                // Each read builds a new Command. Its async lambda is not awaited by Execute, so a
                // caller returns before dialogs or navigation finish.
                return new Command<BathcScanUserModel>(async (BathcScanUserModel model) =>
                {
                    await StudentSelected(model);
                });
            }
        }

        private async Task StudentSelected(BathcScanUserModel student)
        {
            // A student with a stored result gets a choice between viewing it and deleting it to
            // scan again; any other student goes straight to scanning.
            if (student.ExamResultId.HasValue)
            {
                var c = new ActionSheetConfig()
                .SetTitle("Yapılacak İşlemi Seçiniz")
                .Add("Sonucu görüntüle", async () =>
                {
                    await _navigationService.Navigate<BatchScanExamResultViewModel, BatchScanExamResultParam>(new BatchScanExamResultParam()
                    {
                        ExamResultId = student.ExamResultId.Value,
                        ExamId = Param.ExamId,
                        StudentId = student.UserId,
                        StudentName = student.Name
                    });
                })
                .Add("Sonucu sil ve tekrar okut", async () =>
                {
                    if (!await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Message = "Sonucu silmek istediğine emin misin?",
                        OkText = T("common_yes"),
                        CancelText = T("common_no")
                    }, null))
                        return;

                    // Only a successful delete broadcasts ExamResultDeleted, refetches and opens
                    // the scan page. The refetch comes first so the list no longer shows the old
                    // result when the user returns.
                    if ((await _batchScanService.DeleteExamResult(student.ExamResultId.Value)).IsSuccess)
                    {
                        MessagingCenter.Send<BoolMessage>(new BoolMessage(true), "ExamResultDeleted");
                        await FetchClassRoomUsers();
                        await NavigateToScanOptikPage(student);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Sonuç silinemedi, lütfen tekrar deneyiniz", null, "Tamam");
                    }

                })
                .SetCancel("iptal");
                // The sheet is not awaited, so this method returns once it is shown and the chosen
                // action runs on its own.
                UserDialogs.Instance.ActionSheet(c);
            }
            else
            {
                await NavigateToScanOptikPage(student);
            }
        }

        private async Task NavigateToScanOptikPage(BathcScanUserModel student)
        {
            // The handler is registered before navigating so an ExamResultSaved message sent while
            // the scan page is open is caught. It unsubscribes after the first message whether or
            // not the save succeeded, so each scan gets a single refresh.
            MessagingCenter.Subscribe<BoolMessage>(this, "ExamResultSaved", async sender =>
            {
                if (sender.IsSuccess)
                    await FetchClassRoomUsers();

                MessagingCenter.Unsubscribe<BoolMessage>(this, "ExamResultSaved");
            });

            await _navigationService.Navigate<BatchOptikViewModel, BatchOptikParam>(new BatchOptikParam()
            {
                StudentId = student.UserId,
                ClassRoomId = Param.ClassRoomId,
                ExamId = Param.ExamId,
                StudentName = student.Name + "-" + student?.StudentNumber?.Trim()
            });
        }

        public System.Windows.Input.ICommand ManageStudentsCommand
        {
            get
            {
                return new Command(async () =>
                {

                    if (Param.ClassRoomId == 0)//  Sınıfa atanmamışlar listesinde ise,
                    {
                        await _navigationService.Navigate<ClassRoomsViewModel>();
                    }
                    else
                    {
                        await _navigationService.Navigate<ClassRoomDetailViewModel, int>(Param.ClassRoomId);
                    }
                });
            }
        }

        public System.Windows.Input.ICommand FetchClassRoomUsersCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await FetchClassRoomUsers();
                });
            }
        }

        /// <summary>
        /// Both branches set Students inside a continuation before the sort below. Any exception,
        /// including one thrown while reading Param, ends in the catch with both lists empty.
        /// </summary>
        private async Task FetchClassRoomUsers()
        {
            try
            {
                if (Param.ClassRoomId == 0)
                {
                    // Sınıfı null ise sınavın okulundaki hiç bir sınıfa atanmamış öğrenciler dönüyor
                    await _batchScanService.GetStudentsBySchool(Param.ExamId).ContinueWith(res =>
                    {
                        // IsCompleted is also true for faulted or canceled tasks, so this mainly
                        // catches a null result. Reading Result on such a task throws, and the
                        // exception reaches the outer catch.
                        if (!res.IsCompleted || res.Result == null)
                        {
                            // An empty list rather than null keeps the sort below from failing.
                            Students = new List<BathcScanUserModel>();
                            return;
                        }
                        Students = res.Result;
                    });
                }
                else
                {
                    await _batchScanService.GetClassRoomUsersByExamId(Param.ExamId, Param.ClassRoomId).ContinueWith(res =>
                    {
                        if (!res.IsCompleted || res.Result == null)
                        {
                            Students = new List<BathcScanUserModel>();
                            return;
                        }
                        Students = res.Result;
                    });
                }
                // Both properties get the same sorted instance, and setting Students clears
                // IsRefreshing. FilterString is not reapplied here, so after a refetch every
                // student is shown until the filter text changes.
                AllStudents = Students = Students.OrderBy(c => c.Name).ToList();
            }
            catch (Exception)
            {
                AllStudents = Students = new List<BathcScanUserModel>();
            }
        }

        private void Search()
        {
            // Both exits set Students, whose setter clears this flag again.
            IsRefreshing = true;

            // "ka  ali" splits into "ka" and "ali". A null, empty or whitespace-only filter leaves
            // no fragments, and the full list is shown.
            var filterTexts = string.IsNullOrEmpty(FilterString) ? null : FilterString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (AllStudents != null && AllStudents.Any() && filterTexts != null && filterTexts.Any())
            {
                // Every fragment must occur somewhere in Name, ignoring case under the current
                // culture, in any order. "ka ali" matches "Ali Kaya" but "ali veli" does not.
                // Under a Turkish culture, dotted and dotless i do not match each other.
                Students = AllStudents.Where(c => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.Name, f, CompareOptions.IgnoreCase) >= 0)).ToList();
                return;
            }
            // No filter, or no students, shows the master list itself rather than a copy.
            Students = AllStudents;
        }

        #endregion

    }
}
