/*
 * Drives the pre-exam screen of an online exam. It loads the exam for the id and booklet type
 * given to Prepare, groups its sections and lessons for a grouped list, and runs a one-second
 * countdown to the exam's start or end. The commands read the loaded Exam to decide where the user
 * goes next: solving (on the optical form or in the app, after any related-exam and
 * activation-code checks), results, solutions, related exams, batch-scan pages, or a PDF download
 * with a progress bar. Exam is replaced by each successful fetch. A fetch runs at initialization,
 * on pull-to-refresh and whenever an "ExamCompletedByUser" message arrives, so commands act on
 * whatever the last fetch stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using static CalreRel.Core.Constants;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.ExamReport.Params;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Windows.Input;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.BatchScan;
using CalreRel.Core.ViewModels.ExamReports;
using CalreRel.Core.ViewModels.Solution;
using Xamarin.Forms;
using MvvmHelpers;
using CalreRel.Core.Helpers;
using System.Collections.ObjectModel;
using System.IO;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Common;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    /// <summary>
    /// The navigation parameter pairs the exam's Guid with an optional booklet type. A null booklet
    /// type is passed unchanged to the exam service and to the solutions book.
    /// </summary>
    public class ExamPreviewViewModel : BaseViewModel<Tuple<Guid, int?>>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IExamService _tryingExamService;
        private readonly IDownloadService _downloadManager;
        private readonly IWorkContext _workContext;

        private bool _isRefreshing;
        private bool _ExamIsSolvable;
        private TryingExamLessonModel _selectedLesson;
        private ObservableCollection<Grouping<ExamSection, SectionLesson>> _groupedSections;
        private Guid _examId;
        private int? _bookLetType;
        private OnlineExamModel _exam;
        private SelectListItem _selectedRelatedExamResult;
        private ObservableCollection<SelectListItem> _relatedExamResultList;
        private bool _showProgressBar;
        private int _downloadProgress;
        private string _countDown;

        public ExamPreviewViewModel(
            IMvxNavigationService navigationService,
            IExamService tryingExamService,
            IDownloadService downloadManager,
            IWorkContext workContext)
        {
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
            _downloadManager = downloadManager;
            _workContext = workContext;
            // Any "ExamCompletedByUser" message reloads the exam, so this screen reflects the new
            // result and state after a solve. The string sender is not inspected.
            MessagingCenter.Subscribe<string>(this, "ExamCompletedByUser", async sender =>
            {
                await FetchExam();
            });
        }
        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so ExamId and BookLetType are already set
        /// when the delayed fetch here reads them.
        /// </summary>
        public override async Task Initialize()
        {
            await Task.Delay(100);
            await FetchExam();
        }

        
        #region FetchExam
        
        
        /// <summary>
        /// Bound to the list's pull-to-refresh state. FetchExam sets it back to false on every
        /// outcome: success, empty result or exception.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// Set only in FetchExam, as (exam can be solved and user holds the online-exam read
        /// permission) or user is admin. For example, an admin gets true even when CanSolvable is
        /// false, while a non-admin with the permission still needs CanSolvable. StartExamCommand
        /// uses it as the gate for solving.
        /// </summary>
        public bool ExamIsSolvable
        {
            get => _ExamIsSolvable;
            set
            {
                if (_ExamIsSolvable == value)
                {
                    return;
                }
                
                _ExamIsSolvable = value;
                RaisePropertyChanged(() => ExamIsSolvable);
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command around FetchExam; every command property
        /// below follows the same pattern.
        /// </summary>
        public ICommand FetchExamCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await FetchExam();
                });
            }
        }

        private async Task FetchExam()
        {
            try
            {
                // The continuation is awaited, so an exception thrown inside it reaches the catch
                // below. That includes the exception raised by reading Result of a faulted task.
                await _tryingExamService.GetOnlineExamAsync(ExamId,BookLetType)
                    .ContinueWith((res) =>
                {
                    // A null result or an unfinished task leaves Exam unchanged, shows an empty
                    // list and stops the pull-to-refresh spinner.
                    if (!res.IsCompleted || res.Result == null)
                    {
                        GroupedSections = new ObservableCollection<Grouping<ExamSection, SectionLesson>>();
                        IsRefreshing = false;
                        return;
                    }
                    Exam = res.Result;
                    // Each section becomes one group keyed by the section and holding its lessons,
                    // giving the list its headers and rows. For example, 3 sections of 4 lessons
                    // yield 3 groups of 4 items.
                    var grouped = Exam.Sections.Select(content =>
                        new Grouping<ExamSection, SectionLesson>(content, content.Lessons));

                    GroupedSections = new ObservableCollection<Grouping<ExamSection, SectionLesson>>(grouped);
                    IsRefreshing = false;
                    
                    ExamIsSolvable = (Exam.CanSolvable &&  _workContext.CurrentUser.IsUserAllowed(DevAppPermissions.OnlineExamRead)) || _workContext.CurrentUser.IsAdmin;

                    // Device.StartTimer calls ExamDateCalculator every second for as long as it
                    // returns true. Each successful fetch starts another such timer.
                    Device.StartTimer(TimeSpan.FromSeconds(1), ExamDateCalculator);
                });
                
            }
            catch (Exception e)
            {
                // On failure Exam keeps its previous value; only the list is emptied and the
                // spinner stopped.
                IsRefreshing = false;
                GroupedSections = new ObservableCollection<Grouping<ExamSection, SectionLesson>>();
            }
        }

        /// <summary>
        /// Acts as a tap handler: a selected lesson that has solutions opens them, and the setter
        /// then clears the selection so the same lesson can be tapped again.
        /// </summary>
        public TryingExamLessonModel SelectedLesson
        {
            get => _selectedLesson;
            set
            {
                if (Equals(_selectedLesson, value))
                {
                    return;
                }

                _selectedLesson = value;
                RaisePropertyChanged(() => SelectedLesson);


                if (_selectedLesson == null)
                    return;
                
                if (_selectedLesson.HasAnySolution)
                {
                    ShowSolutionCommand.Execute(_selectedLesson);
                }

                // Re-enters this setter with null, which raises the change and stops at the null
                // check, so the list keeps no lasting selection.
                SelectedLesson = null;
            }
        }

        public ICommand ShowSolutionCommand
        {
            get
            {
                // Opens the solution viewer with all questions of the lesson, starting at its
                // first question. A lesson with no questions does nothing.
                return new Command<TryingExamLessonModel>(async (lesson) =>
                {
                    if (lesson.Questions.Any())
                    { 
                        var data = new Tuple<List<QuestionModel>, QuestionModel>( lesson.Questions.ToList(),lesson.Questions.FirstOrDefault());
                        await _navigationService.Navigate<SolutionViewModel, Tuple<List<QuestionModel>, QuestionModel>>(data);
                    }
                });
            }
        }

        /// <summary>
        /// Replaced as a whole on each fetch rather than edited in place, so the bound list redraws
        /// from the new collection.
        /// </summary>
        public ObservableCollection<Grouping<ExamSection, SectionLesson>> GroupedSections
        {
            get => _groupedSections;
            set
            {
                if (Equals(_groupedSections, value))
                {
                    return;
                }
                SetProperty(ref _groupedSections, value);
            }
        }

        #endregion


        /// <summary>
        /// Set by Prepare and passed with BookLetType to the exam service on every fetch.
        /// </summary>
        public Guid ExamId
        {
            get => _examId;
            set
            {
                if (_examId == value)
                {
                    return;
                }

                _examId = value;
                RaisePropertyChanged(() => ExamId);
            }
        }

        /// <summary>
        /// Also reused by GotoExamSolutionsCommand as the book's booklet type.
        /// </summary>
        public int? BookLetType
        {
            get => _bookLetType;
            set
            {        
                if (_bookLetType == value)
                {
                    return;
                }

                _bookLetType = value;
                RaisePropertyChanged(() => BookLetType);
            }
        }


        public OnlineExamModel Exam
        {
            get => _exam;
            set
            {
                if (Equals(_exam, value))
                {
                    return;
                }

                SetProperty(ref _exam, value);
            }
        }


        public SelectListItem SelectedRelatedExamResult
        {
            get => _selectedRelatedExamResult;
            set
            {
                if (Equals(_selectedRelatedExamResult, value))
                {
                    return;
                }
                SetProperty(ref _selectedRelatedExamResult, value);
            }
        }
        public ObservableCollection<SelectListItem> RelatedExamResultList
        {
            get => _relatedExamResultList;
            set
            {
                if (Equals(_relatedExamResultList, value))
                {
                    return;
                }
                SetProperty(ref _relatedExamResultList, value);
            }
        }

        /// <summary>
        /// Item1 is the exam id and Item2 the booklet type. This only stores them; loading happens
        /// in Initialize.
        /// </summary>
        public override void Prepare(Tuple<Guid, int?> param)
        {

            ExamId = param.Item1;
            BookLetType = param.Item2;
        }

        /// <summary>
        /// Turned on by DownloadProgress rising above zero and turned off in the download's finally
        /// block.
        /// </summary>
        public bool ShowProgressBar
        {
            get => _showProgressBar;
            set
            {
                if (_showProgressBar == value)
                {
                    return;
                }
                SetProperty(ref _showProgressBar, value);
            }
        }

        /// <summary>
        /// Holds whole-number progress from DownloadProggress. A report of 0 leaves the bar as it
        /// is; any value above zero shows it.
        /// </summary>
        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                if (_downloadProgress == value)
                {
                    return;
                }

                SetProperty(ref _downloadProgress, value);
                if (value>0)
                {
                    ShowProgressBar = true;
                }
            }

        }

        /// <summary>
        /// A set UseOpticalForm decides the screen directly: true opens the optical form, false the
        /// in-app solving page. With no value the user picks one from an action sheet, and
        /// cancelling it navigates nowhere. Both screens receive the whole Exam.
        /// </summary>
        private async Task OpenSolveExamScreen()
        {
            if (Exam.UseOpticalForm != null)
            {
                if (Exam.UseOpticalForm.Value)
                {
                    await _navigationService.Navigate<ExamOpticalFormViewModel, OnlineExamModel>(Exam);
                }
                else
                {
                    await _navigationService.Navigate<ExamSolveViewModel, OnlineExamModel>(Exam);
                }
            }
            else
            {
                var config = new ActionSheetConfig()
                    .SetTitle("Çözüm Ekran Tipini Seçiniz")
                    .Add("Optik Forma İşaretle", async () =>
                    {
                        using (UserDialogs.Instance.Loading("Yükleniyor"))
                        {
                            await _navigationService.Navigate<ExamOpticalFormViewModel, OnlineExamModel>(Exam);
                        }
                    })
                    .Add("Uygulama Üzerinden Çöz", async () =>
                    {
                        using (UserDialogs.Instance.Loading("Yükleniyor"))
                        {
                            await _navigationService.Navigate<ExamSolveViewModel, OnlineExamModel>(Exam);
                        }
                    })
                    .SetCancel("İptal");
                UserDialogs.Instance.ActionSheet(config);
            }
        }
        
        /// <summary>
        /// Checks run in this order. A non-admin who already has a result goes to it. Otherwise the
        /// exam must be solvable. Next, a related exam that must be passed first and has not been
        /// triggers a prompt to open it. Then an activation code is asked for when required and not
        /// yet used. Only after all these does OpenSolveExamScreen run. The prompts and alerts
        /// below appear while this loading dialog is still open, since they run inside its using
        /// block.
        /// </summary>
        public ICommand StartExamCommand
        {
            get
            {
                return new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                    {
                        // Admins skip this branch, so they can start an exam again even when they
                        // already have a result for it.
                        if (Exam.HasResult && !_workContext.CurrentUser.IsAdmin)
                        {
                            await NavigateToResult();
                            return;
                        }

                        if (ExamIsSolvable)
                        {
                            // Declining leaves the user on this screen; accepting runs
                            // GotoRelatedExamCommand.
                            if (Exam.HasRelatedExam && !Exam.RelatedExamPassed && Exam.IsRelatedExamPassRequired)
                            {
                                var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                                {
                                    Message = T("examdetailviewmodel_alert_relatedexamnotsolved"),
                                    OkText = T("common_yes"),
                                    CancelText = T("common_no")
                                });
                                if (result)
                                {
                                    GotoRelatedExamCommand.Execute(null);
                                }
                            }
                            else
                            {
                                if (Exam.IsActivationCodeRequired && !Exam.IsActivatedByCode)
                                {
                                    var isOk = await UserDialogs.Instance.PromptAsync(new PromptConfig
                                    {
                                        InputType = InputType.Name,
                                        OkText = "Tamam",
                                        CancelText = "İptal",
                                        Title = "Aktivasyon Kodunuzu Giriniz"
                                    });
                                    // Cancelling the prompt ends the command without any message.
                                    if (!isOk.Ok)
                                        return;
                                    
                                    if (!string.IsNullOrWhiteSpace(isOk.Text))
                                    {
                                        // The service checks the code against this exam's Id, and
                                        // on failure its Description becomes the alert text. A
                                        // successful check does not change Exam here, so
                                        // IsActivatedByCode stays as last fetched until the next
                                        // FetchExam.
                                        var checkActivationCode = await _tryingExamService.CheckActivationCode(isOk.Text, Exam.Id);
                                        if (checkActivationCode.IsSuccess)
                                        {
                                            await OpenSolveExamScreen();
                                        }
                                        else
                                        {
                                            await UserDialogs.Instance.AlertAsync(checkActivationCode.Description,
                                                null, "Tamam");
                                        }
                                    }
                                    else
                                    {
                                        await UserDialogs.Instance.AlertAsync("Aktivasyon Kodu Gerekli",
                                                null, "Tamam");
                                    }
                                }
                                else
                                {
                                    await OpenSolveExamScreen();
                                }
                            }


                        }
                        else
                        {
                            // Shown whenever ExamIsSolvable is false, so a non-admin lacking the
                            // read permission gets the same date-range message as one outside the
                            // exam's time window.
                            await UserDialogs.Instance.AlertAsync("Sınav için belirlenen aralık dışındayız.", null,
                                "Tamam");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Storage-write permission is checked and requested once if missing; any status other than
        /// Granted ends the command silently. The file is saved under the exam name plus the URL's
        /// extension: a name "Deneme 1" and a URL ending ".pdf" give "Deneme 1.pdf".
        /// </summary>
        public ICommand DownloadExamCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }
                    
                    if(status != PermissionStatus.Granted)
                        return;
                    
                    if (!string.IsNullOrEmpty(Exam.DownloadUrlApp))
                    {
                        using (UserDialogs.Instance.Loading("Pdf indiriliyor..."))
                        {
                            // Progress<double> reports go to DownloadProggress, which converts
                            // them into DownloadProgress.
                            Progress<double> progress = new Progress<double>(DownloadProggress);
                            CancellationTokenSource cancellationTokenSource =
                                new CancellationTokenSource();
                            var path = "";
                            // Only cancellation is swallowed. Any other exception still runs the
                            // finally block, which hides the bar and shows the alert, and then
                            // propagates out of the command.
                            try
                            {
                                path = await _downloadManager.DownloadFileAsync(Exam.DownloadUrlApp,
                                    Exam.Name + Path.GetExtension(Exam.DownloadUrlApp), progress: progress,
                                    token: cancellationTokenSource.Token);
                            }
                            catch (OperationCanceledException) { }
                            finally
                            {
                                ShowProgressBar = false;
                                // A failed or cancelled download has no path: the user is told so
                                // and nothing is offered to open.
                                if (string.IsNullOrEmpty(path))
                                    await UserDialogs.Instance.AlertAsync(T("common_alert"), null, "Tamam");
                                // The && short-circuits, so the open-file question is asked only
                                // when a path came back. A "yes" hands the saved file to the
                                // platform's default viewer.
                                var result = !string.IsNullOrEmpty(path) && await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                                {
                                    Message = $"Sınav pdfi 'Örnek Kitaplar/{Exam.Name}' adresine kaydedildi. Pdfi açmak ister misiniz? " ,
                                    OkText = T("common_yes"),
                                    CancelText = T("common_no")
                                });
                                if (result)
                                {
                                    await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(path) });
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no DownloadUrlApp nothing is downloaded; the user only sees the
                        // file-not-found alert.
                        await UserDialogs.Instance.AlertAsync(T("examdetailviewmodel_alert_examfilenotfound"), null, "Tamam");
                    }

                });
            }
        }

        /// <summary>
        /// The cast truncates, so 42.9 becomes 42. Values arrive as the download service reports
        /// them, so their range depends on that service.
        /// </summary>
        internal void DownloadProggress(double value)
        {
            DownloadProgress = (int)value;
        }
        
        /// <summary>
        /// Opens another instance of this same screen for the related exam, with no booklet type.
        /// The presence check is on RelatedTryingExamId, while the Guid passed comes from
        /// RelatedExamModel.
        /// </summary>
        public ICommand GotoRelatedExamCommand
        {
            get
            {
                return new Command (async () =>
                {
                    if (Exam.RelatedTryingExamId != null)
                    {
                        using (UserDialogs.Instance.Loading("Yükleniyor"))
                        {
                            await _navigationService.Navigate<ExamPreviewViewModel,
                                Tuple<Guid, int?>>(new Tuple<Guid, int?>(Exam.RelatedExamModel.Guid, null));
                        }
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(T("examdetailviewmodel_alert_relatedexamidnotfound"),null, "Tamam");
                    }
                });
            }
        }

        /// <summary>
        /// Works like NavigateToResult for the related exam, but only when it has a result;
        /// otherwise the alert is shown.
        /// </summary>
        public ICommand GotoRelatedExamResultCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (Exam.RelatedExamModel.HasResult)
                    {
                        
                        if (Exam.RelatedExamModel.ExamResultId != null)
                        {
                            using (UserDialogs.Instance.Loading("Yükleniyor"))
                            {
                                var param = new ReportResultParam
                                {
                                    ResultId = Exam.RelatedExamModel.ExamResultId.Value,
                                    ExamId = Exam.RelatedExamModel.Id,
                                    IsExternal = false
                                };

                                await _navigationService.Navigate<ReportResultViewModel, ReportResultParam>(param);
                            }
                        }
                        if (Exam.RelatedExamModel.ExamResultGuid != null)
                        {
                            using (UserDialogs.Instance.Loading("Yükleniyor"))
                            {
                                await _navigationService.Navigate<ExamResultViewModel, Guid>(Exam.RelatedExamModel.ExamResultGuid.Value);
                            }
                        }
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(T("examdetailviewmodel_alert_relatedexamidnotfound"),null, "Tamam");
                    }
                });
            }
        }

        /// <summary>
        /// The two checks are independent. A numeric result id opens the report page, and a result
        /// Guid opens the result page. When both are set the two screens open one after the other;
        /// when both are null nothing happens.
        /// </summary>
        public async Task NavigateToResult()
        {
            if (Exam.ExamResultId != null)
            {
                using (UserDialogs.Instance.Loading("Yükleniyor"))
                {
                    var param = new ReportResultParam
                    {
                        ResultId = Exam.ExamResultId.Value,
                        ExamId = Exam.Id,
                        IsExternal = false
                    };

                    await _navigationService.Navigate<ReportResultViewModel, ReportResultParam>(param);
                }
            }
            if (Exam.ExamResultGuid != null)
            {
                using (UserDialogs.Instance.Loading("Yükleniyor"))
                {
                    await _navigationService.Navigate<ExamResultViewModel, Guid>(Exam.ExamResultGuid.Value);
                }
            }
        }

        public ICommand GotoExamResultCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NavigateToResult();
                });
            }
        }

        /// <summary>
        /// Solutions open through the book solution screen. The exam's Id becomes BookId, and the
        /// title joins exam name and booklet name with a space, so "Deneme 1" and "A" give "Deneme
        /// 1 A". Otherwise a toast is shown.
        /// </summary>
        public ICommand GotoExamSolutionsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (Exam.SolutionsAccessible)
                    {
                        var book = new BookModel()
                        {
                            BookId = Exam.Id,
                            BookLetType = BookLetType,
                            BookName = Exam.Name + " " + Exam.BookLetName
                        };
                        await _navigationService.Navigate<SolutionContentViewModel,BookModel>(book);
                    }
                    else
                    {
                        UserDialogs.Instance.Toast("Çözümler henüz yayınlanmamış.");
                    }
                });
            }
        }

        
        /// <summary>
        /// Written once a second by ExamDateCalculator. The ordinal comparison skips the change
        /// notification when the text is the same.
        /// </summary>
        public string CountDown
        {
            get => _countDown;
            set
            {
                if (string.Equals(_countDown, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetProperty(ref _countDown, value);
            }
        }

      

            /// <summary>
            /// Timer callback whose return value tells Device.StartTimer whether to keep ticking.
            /// Before the start it shows time left to ExamStartDate; during the exam it shows time
            /// left to ExamEndDate. For example, a start 90 seconds away gives a non-zero span and
            /// true, while at or after the start the span is TimeSpan.Zero and the timer stops.
            /// </summary>
            bool ExamDateCalculator()
            {
                if (Exam.NotStarted)
                {
                    if (Exam.ExamStartDate != null)
                    {
                        // A start date already passed clamps to TimeSpan.Zero instead of giving a
                        // negative span.
                        TimeSpan time = Exam.ExamStartDate.Value.Ticks > DateTime.Now.Ticks ? Exam.ExamStartDate.Value - DateTime.Now : TimeSpan.Zero;
                        CountDown = "Başlangıca kalan süre: " + time.ToShortForm("Gün", ":", ":", "", "Salise");
                        return time != TimeSpan.Zero;
                    }
                }
                // A NotStarted exam with no start date falls through to these checks.
                if (Exam.InProgress)
                {

                    if (Exam.ExamEndDate != null)
                    {
                        TimeSpan time = Exam.ExamEndDate.Value.Ticks > DateTime.Now.Ticks ? Exam.ExamEndDate.Value - DateTime.Now : TimeSpan.Zero;
                        // Once the end is reached the text is cleared instead of showing a zero
                        // countdown.
                        CountDown = time != TimeSpan.Zero ? "Bitime kalan süre: " + time.ToShortForm("Gün", ":", ":", "", "Salise"): "";
                        return time != TimeSpan.Zero;
                    }
                }
                // These flags come from the last fetched Exam and are not re-evaluated here. After
                // the timer stops, the text changes only when another fetch starts a new timer.
                if (Exam.Completed)
                {
                    CountDown = "Sınav Tamamlandı";
                    return false;
                }
                // With no matching state the timer stops and CountDown keeps its last text.
                return false;
            }
        
            
            /// <summary>
            /// Re-evaluated on every read with no change notification; the command below repeats
            /// the permission check when it runs.
            /// </summary>
            public bool ShowBatchScanExamButton
            {
                get { return _workContext.CurrentUser.IsUserAllowed(DevAppPermissions.BatchScan); }
            }
            public ICommand ToBathcScanExamsPageCommand
            {
                get
                {
                    return new Command( async () =>
                    {
                        if (_workContext.CurrentUser.IsUserAllowed(DevAppPermissions.BatchScan))
                        {
                            // Opens the batch-scan classroom list for this exam's Id.
                            await _navigationService.Navigate<BatchScanClassRoomsViewModel, BatchScanClassRoomsParam>(new BatchScanClassRoomsParam
                            {
                                ExamId = Exam.Id
                            });
                        }
                    });
                }
            }

            /// <summary>
            /// Like ShowBatchScanExamButton, this is read from the current user's permissions each
            /// time and never raises a change.
            /// </summary>
            public bool ShowResultsButtons
            {
                get { return _workContext.CurrentUser.IsUserAllowed(DevAppPermissions.OnlineExamViewExamResult); }
            }
            public ICommand ToResultsCommand
            {
                get
                {
                    return new Command( async () =>
                    {
                        if (_workContext.CurrentUser.IsUserAllowed(DevAppPermissions.OnlineExamViewExamResult))
                        {
                            // Opens the results list for this exam, passing its Id and its Name
                            // for display.
                            await _navigationService.Navigate<BatchScanResultsViewModel, BatchScanResultsParam>(new BatchScanResultsParam
                            {
                                ExamId = Exam.Id,
                                ExamName = Exam.Name
                            });
                        }
                    });
                }
            }

        }
}
