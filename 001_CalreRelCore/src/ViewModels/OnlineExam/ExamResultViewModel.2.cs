/*
 * Loads one user's exam result by its Guid and turns it into bindable state for a results page.
 * Prepare stores the Guid, and Initialize uses it to fetch the result. Initialize then builds one
 * bar chart per lesson, works out the visibility flags and messages, and groups the questions and
 * score types for grouped lists. If nothing comes back, or the load throws, the page closes
 * itself. Commands let the user share a text summary, open a question's video or image solution,
 * or pass the grouped questions to a detail page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using DLToolkit.Forms.Controls;
using MvvmCross.Navigation;
using MvvmHelpers;
using Microcharts;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    /// <summary>
    /// View model whose navigation parameter is the Guid of the exam result to show.
    /// </summary>
    public class ExamResultViewModel : BaseViewModel<Guid>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IExamService _examService;
        private readonly IWorkContext _workContext;
        private readonly IBookService _bookService;

        /// <summary>
        /// Result returned by the exam service, or null until Initialize has run; the page's other
        /// state is derived from it.
        /// </summary>
        private ExamResultModel _userExamResult;
        private Guid _examResultGuid;
        private bool _hasDuration;
        private bool _resultIsVisible;
        /// <summary>
        /// One entry per lesson, each pairing the lesson name with its bar chart.
        /// </summary>
        private FlowObservableCollection<TryingExamResultModel> _resultCharts;
        private string _orderVisibilityMessage;
        private string _pointAndOrderTitle;
        private string _answerKeyVisibilityMessage;
        private ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>> _groupedQuestions;
        private ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> _groupedScores;

        /// <summary>
        /// The services are injected; the constructor only stores them, and no data is loaded until
        /// Initialize runs.
        /// </summary>
        public ExamResultViewModel(IMvxNavigationService navigationService,
            IExamService examService, IWorkContext workContext, IBookService bookService)
        {
            _navigationService = navigationService;
            _examService = examService;
            _workContext = workContext;
            _bookService = bookService;
        }

        public ExamResultModel UserExamResult
        {
            get => _userExamResult;
            set
            {
                if (Equals(_userExamResult, value))
                {
                    return;
                }

                SetProperty(ref _userExamResult, value);
            }
        }

        public Guid ExamResultGuid
        {
            get => _examResultGuid;
            set
            {
                if (_examResultGuid == value)
                {
                    return;
                }

                _examResultGuid = value;
                RaisePropertyChanged(() => ExamResultGuid);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so ExamResultGuid is already set when
        /// Initialize fetches the result.
        /// </summary>
        public override void Prepare(Guid guid)
        {
            ExamResultGuid = guid;
        }

        public bool HasDuration
        {
            get => _hasDuration;
            set
            {
                if (_hasDuration == value)
                {
                    return;
                }

                SetProperty(ref _hasDuration, value);
            }
        }

        public bool ResultIsVisible
        {
            get => _resultIsVisible;
            set
            {
                if (_resultIsVisible == value)
                {
                    return;
                }

                SetProperty(ref _resultIsVisible, value);
            }
        }
        public FlowObservableCollection<TryingExamResultModel> ResultCharts
        {
            get => _resultCharts;
            set
            {
                if (Equals(ResultCharts, value))
                {
                    return;
                }

                SetProperty(ref _resultCharts, value);
            }
        }

        public string OrderVisibilityMessage
        {
            get => _orderVisibilityMessage;
            set
            {
                if (string.Equals(_orderVisibilityMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _orderVisibilityMessage = value;
                RaisePropertyChanged(() => OrderVisibilityMessage);
            }
        }

        public string PointAndOrderTitle
        {
            get => _pointAndOrderTitle;
            set
            {
                if (string.Equals(_pointAndOrderTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _pointAndOrderTitle = value;
                RaisePropertyChanged(() => PointAndOrderTitle);
            }
        }

        public string AnswerKeyVisibilityMessage
        {
            get => _answerKeyVisibilityMessage;
            set
            {
                if (string.Equals(_answerKeyVisibilityMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _answerKeyVisibilityMessage = value;
                RaisePropertyChanged(() => AnswerKeyVisibilityMessage);
            }
        }
        /// <summary>
        /// Fetches the result and fills every bound property from it while a loading dialog is
        /// shown; the using block disposes the dialog on both success and failure.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
                {
                    UserExamResult = await _examService.GetExamResult(ExamResultGuid);
                    // A null result means there is nothing to show, so the else branch closes the
                    // page instead of leaving it empty.
                    if (UserExamResult != null)
                    {
                        var resultCharts = new FlowObservableCollection<TryingExamResultModel>();

                        foreach (var book in UserExamResult.LessonModels)
                        {
                            // Each lesson gets four bars in a fixed order (correct, wrong, empty,
                            // net), and each bar's value label and colour use the same palette
                            // entry.
                            var entries = new List<ChartEntry>();
                            entries.AddRange(new List<ChartEntry>
                            {
                                new ChartEntry(book.CorrectAnswerCount)
                                {
                                    Label = T("examresultpage_label_correctanswercount"),
                                    ValueLabel = book.CorrectAnswerCount.ToString(),
                                    ValueLabelColor = AppColors.TrueQuestionColor.ToSKColor(),
                                    Color = AppColors.TrueQuestionColor.ToSKColor()
                                },
                                new ChartEntry(book.WrongAnswerCount)
                                {
                                    Label = T("examresultpage_label_wronganswercount"),
                                    ValueLabel = book.WrongAnswerCount.ToString(),
                                    ValueLabelColor = AppColors.WrongQuestionColor.ToSKColor(),
                                    Color = AppColors.WrongQuestionColor.ToSKColor()
                                },
                                new ChartEntry(book.NullAnswerCount)
                                {
                                    Label = T("examresultpage_label_nullanswercount"),
                                    ValueLabel = book.NullAnswerCount.ToString(),
                                    ValueLabelColor = AppColors.NullQuestionColor.ToSKColor(),
                                    Color = AppColors.NullQuestionColor.ToSKColor()
                                },
                                new ChartEntry((int)book.NetCount)
                                {
                                    Label = T("examresultpage_label_netcount"),
                                    ValueLabel = book.NetCount.ToString(CultureInfo.InvariantCulture),
                                    ValueLabelColor = AppColors.NetQuestionColor.ToSKColor(),
                                    Color = AppColors.NetQuestionColor.ToSKColor()
                                }
                            });

                            // MaxValue is the lesson's answer count, so bars are scaled against
                            // the number of questions rather than the largest bar; with 20 answers
                            // and 12 correct, the correct bar reaches 12/20 of the height. The net
                            // bar's value is cast to int, so a net of 10.75 is drawn at 10 while
                            // its label still reads 10.75.
                            resultCharts.Add(new TryingExamResultModel
                            {
                                Name = book.LessonName,
                                Chart = new BarChart
                                {
                                    Entries = entries,
                                    LabelTextSize = 30,
                                    BackgroundColor = SKColor.Empty,
                                    MaxValue = book.UserAnswers.Count
                                }
                            });
                        }

                        // A duration is treated as present only when its text is non-empty.
                        HasDuration = !string.IsNullOrEmpty(UserExamResult.DurationText);

                        // Results show only for exam-type results, and then only if they are
                        // marked visible or the current user is an admin; a non-exam result is
                        // always hidden, even for an admin.
                        ResultIsVisible = (UserExamResult.ExamResultVisible ||
                                                  _workContext.CurrentUser.IsAdmin) && UserExamResult.IsExamResult;
                        PointAndOrderTitle = UserExamResult.IsExamResult ? "Puan-Sıralama" : "Puan";
                        // Builds the availability phrase from the optional date; with no date it
                        // stays empty, so the messages below end with just their prefix and a
                        // trailing space.
                        var date = UserExamResult.ExamResultVisibleDate.HasValue
                            ? UserExamResult.ExamResultVisibleDate.Value.ToString("dd MMMM yyyy - HH:mm") + " tarihinden ititbaren görüntülenebilir"
                            : "";
                        // Both messages are set only while an exam-type result is still hidden;
                        // otherwise they are empty strings.
                        AnswerKeyVisibilityMessage = UserExamResult.IsExamResult && !UserExamResult.ExamResultVisible ? "Cevap anahtarı " + date : "";
                        OrderVisibilityMessage = UserExamResult.IsExamResult && !UserExamResult.ExamResultVisible ? "Sıralama bilgileri " + date : "";
                        // The chart collection is built in full before being assigned, so the view
                        // gets one change notification instead of one per lesson.
                        ResultCharts = resultCharts;

                        // Groups by the lesson object itself and uses the group key as the header.
                        // The items are the key's own UserAnswers, not the group's members, so
                        // each lesson's header sits above its answered questions.
                        var grouped = UserExamResult.LessonModels
                                    .GroupBy(book => book, (book) => book)
                                    .Select(classGroup => new Grouping<PreviewExamResultLessonModel, UserAnswerModel>(classGroup.Key, classGroup.Key.UserAnswers)); //make combination with Header and List

                        GroupedQuestions = new ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>(grouped);

                        // A null ScoreTypeResults is treated as an empty sequence, so
                        // GroupedScores becomes an empty collection rather than failing.
                        var grouped2 = (UserExamResult.ScoreTypeResults ?? Enumerable.Empty<ScoreTypeResultModel>())
                            .GroupBy(scoretype => scoretype.ScoreType, scoretype => scoretype)
                            .Select(scoreTypeGroup => new Grouping<ScoreTypeResultModel, ScoreTypeResultModel>(scoreTypeGroup.FirstOrDefault(), scoreTypeGroup)); //make combination with Header and List

                        GroupedScores = new ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>>(grouped2);

                    }
                    else
                    {
                        await _navigationService.Close(this);
                    }
                }
            }
            catch (Exception e)
            {
                await _navigationService.Close(this);
                e.Log();
            }
        }

        public ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(GroupedQuestions, value))
                {
                    return;
                }

                SetProperty(ref _groupedQuestions, value);
            }
        }

        public ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> GroupedScores
        {
            get => _groupedScores;
            set
            {
                if (Equals(GroupedScores, value))
                {
                    return;
                }

                SetProperty(ref _groupedScores, value);
            }
        }

        /// <summary>
        /// Each read of this property creates a new Command; it closes the page.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

        /// <summary>
        /// Shares a one-line summary: score types first, joined by " - ", then " -- ", then each
        /// lesson's correct, wrong and empty counts.
        /// </summary>
        public ICommand ShareCommand => new Command(async () =>
        {
            var text = (UserExamResult.ScoreTypeResults != null ?
                            string.Join(" - ", UserExamResult.ScoreTypeResults.Select(x => $"❖ {x.ScoreType} Puanı : {x.Score:##.000}")) : "")
                            + " -- " +
                            string.Join(" - ",
                            UserExamResult.LessonModels
                            .Select(x => $" ◆ {x.LessonName} : Doğru :{x.CorrectAnswerCount} - Yanlış : {x.WrongAnswerCount} - Boş : {x.NullAnswerCount}"));

            // Hands the text to the platform share sheet, with the exam name as its title.
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = UserExamResult.ExamName
            });
        });

        /// <summary>
        /// Loads the solution for the tapped question and opens the first kind available.
        /// </summary>
        public ICommand ShowSolutionCommand => new Command<UserAnswerModel>(async (userAnswer) =>
        {
            var solution = await _bookService.GetQSolution(userAnswer.QuestionId);
            // An approved video takes priority over an image solution; the tuple passed to either
            // page starts with 0.
            if (solution.IsVideoApproved)
            {
                await _navigationService.Navigate<VideoSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, solution));
            }
            else if (solution.HasImageSolution)
            {
                await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, solution));
            }
            else
            {
                // When neither a video nor an image exists, a short toast is shown and no
                // navigation happens.
                UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
            }
        });

        /// <summary>
        /// Passes the already grouped questions to the detail page, so it shows the same grouping
        /// built in Initialize without fetching again.
        /// </summary>
        public ICommand ToDetailCommand => new Command(async () =>
        {
            await _navigationService.Navigate<ExamResultDetailViewModel, ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>>(GroupedQuestions);
        });
    }
}
