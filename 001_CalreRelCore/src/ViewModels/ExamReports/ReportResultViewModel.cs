/*
 * Shows one user's exam result: Prepare stores the navigation parameter, and Initialize uses its
 * ids to load the result from the statistics service. Initialize also fills the duration,
 * visibility and message properties the view binds to, and closes the screen if nothing loads. The
 * commands then read the loaded UserExamResult to share a text summary, open a question's
 * solution, or go to the detail, chart and rank pages. Prepare must run before Initialize, and the
 * commands assume Initialize has set UserExamResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.ExamReport.Params;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.ViewModels.Solution;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace CalreRel.Core.ViewModels.ExamReports
{
    /// <summary>
    /// Uses the injected services for navigation, solution lookup and result loading.
    /// </summary>
    public class ReportResultViewModel : BaseViewModel<ReportResultParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBookService          _bookService;
        private readonly IStatisticsService    _statisticsService;

        public ReportResultViewModel(IMvxNavigationService navigationService, IBookService bookService, IStatisticsService statisticsService)
        {
            _navigationService = navigationService;
            _bookService       =
                bookService;
            _statisticsService = statisticsService;
        }

        private UserResultModel _userExamResult;
        public UserResultModel  UserExamResult
        {
            get => _userExamResult;
            set
            {
                if (Equals(_userExamResult, value)) return;
                SetProperty(ref _userExamResult, value);
            }
        }

        private ReportResultParam _reportResultParam;
        public ReportResultParam ReportResultParam
        {
            get => _reportResultParam;
            set
            {
                if (Equals(_reportResultParam, value)) return;
                _reportResultParam = value;
                RaisePropertyChanged(() => ReportResultParam);
            }
        }

     
        /// <summary>
        /// Only stores the parameter; loading waits for Initialize, which reads ResultId, ExamId
        /// and IsExternal from it.
        /// </summary>
        public override void Prepare(ReportResultParam param)
        {
            ReportResultParam                 = param;
        }
        
        private bool _hasDuration;
        public bool HasDuration
        {
            get => _hasDuration;
            set
            {
                if (_hasDuration == value) return;
                SetProperty(ref _hasDuration, value);
            }
        }

        private bool _resultIsVisible;
        public bool ResultIsVisible
        {
            get => _resultIsVisible;
            set
            {
                if (_resultIsVisible == value) return;
                SetProperty(ref _resultIsVisible, value);
            }
        }
        
        private string _orderVisibilityMessage;
        public string OrderVisibilityMessage
        {
            get => _orderVisibilityMessage;
            set
            {
                if (string.Equals(_orderVisibilityMessage, value, StringComparison.Ordinal)) return;
                SetProperty(ref _orderVisibilityMessage, value);
            }
        }
        
        private string _answerKeyVisibilityMessage;
        public string AnswerKeyVisibilityMessage
        {
            get => _answerKeyVisibilityMessage;
            set
            {
                if (string.Equals(_answerKeyVisibilityMessage, value, StringComparison.Ordinal)) return;
                SetProperty(ref _answerKeyVisibilityMessage, value);
            }
        }

        /// <summary>
        /// Runs under a loading dialog that is disposed after the result is loaded or the close is
        /// requested. Any exception closes the screen before logging it, so a failed load never
        /// leaves an empty page open.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
                {
                    UserExamResult = await _statisticsService.GetUserResult(ReportResultParam.ResultId,
                        ReportResultParam.ExamId, ReportResultParam.IsExternal);
                    if (UserExamResult != null)
                    {
                        // An empty or null DurationText hides the duration part of the view.
                        HasDuration          = !string.IsNullOrEmpty(UserExamResult.DurationText);
                        ResultIsVisible      = UserExamResult.ExamResultVisible;

                        // The formatted date is built only when a visible-from date exists;
                        // otherwise it stays empty and neither message below uses it.
                        var date = UserExamResult.ExamResultVisibleDate.HasValue
                            ? $"{UserExamResult.ExamResultVisibleDate.Value:dd MMMM yyyy - HH:mm} tarihinden ititbaren görüntülenebilir"
                            : "";
                        // If the result is already visible, or no date is set, both messages fall
                        // back: the answer-key message becomes just its label and the order
                        // message becomes empty. Only a hidden result with a date gets the date
                        // appended to both.
                        AnswerKeyVisibilityMessage =
                            ResultIsVisible || !UserExamResult.ExamResultVisibleDate.HasValue
                                ? "Cevap Anahtarı"
                                : "Cevap anahtarı " + date;
                        OrderVisibilityMessage     =
                            ResultIsVisible || !UserExamResult.ExamResultVisibleDate.HasValue
                                ? ""
                                : "Sıralama bilgileri " + date;
                    }
                    else
                    {
                        // A null result means there is nothing to show, so the view model closes
                        // itself instead of showing empty bindings.
                        await _navigationService.Close(this);
                    }
                }
            }
            catch (Exception e)
            {
                await _navigationService.Close(this);
                Logs.Log(e);
            }
        }

        #region commands

        /// <summary>
        /// Each command property builds a new Command on every read, so nothing is cached between
        /// bindings.
        /// </summary>
        public ICommand CloseCommand =>
            new Command(async () =>
                { await _navigationService.Close(this); });

        public ICommand ShareCommand =>
            new Command(async () =>
                {
                    // Joins one entry per score with " - ", then "--", then one entry per lesson
                    // with its correct, wrong and empty counts. With null UserScores the score
                    // part is empty. The "##.000" format always prints three decimals: 245.5
                    // becomes "245.500", and 0.5 becomes ".500" because "##" prints no leading
                    // zero.
                    var info = $"{(UserExamResult.UserScores != null ? string.Join(" - ", UserExamResult.UserScores.Select(x => $"❖ {x.ScoreType} Puanı : {x.Score:##.000}")) : "")} " +
                               $"-- {string.Join(" - ", UserExamResult.LessonModels.Select(x => $" ◆ {x.TestName} : Doğru :{x.CorrectAnswerCount} - Yanlış : {x.WrongAnswerCount}" +
                                                                                                $" - Boş : {x.NullAnswerCount}"))}";
                    // Uses the exam name as the share title; the platform share sheet shows the
                    // summary text.
                    await Share.RequestAsync(new ShareTextRequest {Text = info, Title = UserExamResult.ExamName});
                });
        
        public ICommand ShowSolutionCommand => new Command<UserAnswerModel>(
            async userAnswer =>
                {
                    // Fetches the solution for the question of the tapped answer each time the
                    // command runs.
                    var solutionData = await _bookService.GetQSolution(userAnswer.QuestionId);
                    // A video solution takes precedence; the image solution is used only when the
                    // video is not approved. If neither exists, a toast is shown instead of
                    // navigating.
                    if (solutionData.IsVideoApproved)
                    {
                        // The first tuple item is passed as 0 to both solution pages.
                        await _navigationService.Navigate<VideoSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0,
                            solutionData));

                    }
                    else if (solutionData.HasImageSolution)
                    {
                        await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0,
                            solutionData));
                    }
                    else
                        UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
                });
        
        
        public ICommand ToDetailCommand =>
            new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
                    {
                        // Groups the lessons by the lesson object itself, so each group key is one
                        // lesson. The group's items are that lesson's UserAnswers rather than the
                        // grouped elements. Two lessons end up in one group only if they are equal
                        // by the type's equality.
                        var grouped = new ObservableCollection<Grouping<UserExamTestResult, QuestionStatsModel>>(from book in UserExamResult.LessonModels
                                                                                                                    group book by book
                                                                                                                    into
                                                                                                                    classGroup
                                                                                                                    select new Grouping<UserExamTestResult,
                                                                                                                        QuestionStatsModel>(classGroup.Key,
                                                                                                                        classGroup.Key.UserAnswers));

                        // Carries the exam name and the solution-access and external flags along
                        // with the groups, so the detail page needs no reload.
                        var reportResultDetailParam = new ReportResultDetailParam
                        {
                            GroupedQuestions      = grouped,
                            IsSolutionAccessible  = UserExamResult.IsSolutionAccessible,
                            IsExternalExam        = UserExamResult.IsExternal,
                            ExamName              = UserExamResult.ExamName
                        };

                        // Awaited inside the using block, so the loading dialog stays up until
                        // navigation completes.
                        await _navigationService.Navigate<ReportResultDetailViewModel,
                            ReportResultDetailParam>(reportResultDetailParam);
                    }
                });

        /// <summary>
        /// Passes the same LessonModels list straight to the charts page without copying or
        /// reshaping it.
        /// </summary>
        public ICommand ToResultChartsCommand =>
            new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
                        await _navigationService.Navigate<ReportResultChartsViewModel,
                            List<UserExamTestResult>>(UserExamResult.LessonModels);
                });


        public ICommand ToRankAndScorePage =>
            new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
                    {
                        // Forwards ResultIsVisible and OrderVisibilityMessage as they were
                        // computed in Initialize, so the rank page applies the same visibility
                        // rule and shows the same date message.
                        var param = new ReportResultRankParam
                        {
                            UserExamScores        = UserExamResult.UserScores,
                            ExamName              = UserExamResult.ExamName,
                            ResultIsVisible       = ResultIsVisible,
                            OrderVisibilityMessage = OrderVisibilityMessage
                            
                        };
                        // As with the other pages, the loading dialog closes only after this
                        // navigation finishes.
                        await _navigationService.Navigate<ReportResultRankViewModel, ReportResultRankParam>(
                            param);
                    }
                });

        #endregion
    }
}
