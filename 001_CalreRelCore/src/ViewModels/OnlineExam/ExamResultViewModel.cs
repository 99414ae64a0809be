/*
 * Loads one exam result by its Guid and turns it into bindable data: a bar chart per lesson, score
 * results grouped by score type, and visibility texts for the answer key and ranking. It also
 * offers commands to close, share, open a question's solution, and move to the detail and chart
 * pages. Prepare must run before Initialize, because Initialize fetches by the ExamResultGuid that
 * Prepare stores. Every derived property and command reads UserExamResult, so they expect
 * Initialize to have loaded it. When the fetch returns null or throws, the view model closes
 * itself.
 */
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using DLToolkit.Forms.Controls;
using Microcharts;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmHelpers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    /// <summary>
    /// The navigation parameter is the Guid of the exam result to show.
    /// </summary>
    public class ExamResultViewModel : BaseViewModel<Guid>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IExamService _examService;
        private readonly IWorkContext _workContext;
        private readonly IBookService _bookService;

        /// <summary>
        /// Stays null until Initialize loads it, and the later commands dereference it without a
        /// check.
        /// </summary>
        private ExamResultModel _userExamResult;
        private Guid _examResultGuid;
        private bool _hasDuration;
        private bool _resultIsVisible;
        private FlowObservableCollection<TryingExamResultModel> _resultCharts;
        private string _orderVisibilityMessage;
        private string _pointAndOrderTitle;
        private string _answerKeyVisibilityMessage;
        private ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> _groupedScores;

        public ExamResultViewModel(IMvxNavigationService navigationService,
            IExamService examService,
            IWorkContext workContext,
            IBookService bookService)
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
                    return;
                SetProperty(ref _userExamResult, value);
            }
        }

        public Guid ExamResultGuid
        {
            get { return _examResultGuid; }
            set
            {
                if (_examResultGuid == value)
                    return;
                _examResultGuid = value;
                RaisePropertyChanged(() => ExamResultGuid);
            }
        }

        /// <summary>
        /// MvvmCross calls this with the navigation parameter before Initialize, which then fetches
        /// by this Guid.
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
                    return;
                SetProperty(ref _hasDuration, value);
            }
        }
        public bool ResultIsVisible
        {
            get => _resultIsVisible;
            set
            {
                if (_resultIsVisible == value)
                    return;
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
            get { return _orderVisibilityMessage; }
            set
            {
                if (string.Equals(_orderVisibilityMessage, value))
                    return;
                _orderVisibilityMessage = value;
                RaisePropertyChanged(() => OrderVisibilityMessage);
            }
        }
        public string PointAndOrderTitle
        {
            get { return _pointAndOrderTitle; }
            set
            {
                if (string.Equals(_pointAndOrderTitle, value))
                    return;
                _pointAndOrderTitle = value;
                RaisePropertyChanged(() => PointAndOrderTitle);
            }
        }
        public string AnswerKeyVisibilityMessage
        {
            get { return _answerKeyVisibilityMessage; }
            set
            {
                if (string.Equals(_answerKeyVisibilityMessage, value))
                    return;
                _answerKeyVisibilityMessage = value;
                RaisePropertyChanged(() => AnswerKeyVisibilityMessage);
            }
        }
        public override async Task Initialize()
        {
            try
            {
                // The loading dialog is disposed when the block ends, so it closes on success, on
                // the null path and on an exception.
                using (UserDialogs.Instance.Loading("Yükleniyor"))
                {


                    UserExamResult = await _examService.GetExamResult(ExamResultGuid);
                    // A null result skips all chart and text setup and closes the page instead.
                    if (UserExamResult != null)
                    {
                        var resultCharts = new FlowObservableCollection<TryingExamResultModel>();

                        // Each lesson becomes one chart item, named after the lesson, in the
                        // collection built here.
                        foreach (var book in UserExamResult.LessonModels)
                        {
                            var entries = new List<ChartEntry>();
                            // Four bars per lesson, in the order correct, wrong, empty, net, each
                            // with its own colour. The net bar's height uses NetCount cast to int,
                            // which drops the fraction, while its label prints the full value in
                            // invariant culture; for example, a net of 7.75 draws a bar of 7 but
                            // is labelled "7.75".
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

                            // MaxValue is the lesson's answer count, so all four bars share one
                            // scale; with 40 answers, 30 correct fills three quarters of the
                            // height.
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

                        // The collection is assigned only after the loop has filled it, so
                        // bindings get one change notice for the full set.
                        ResultCharts = resultCharts;
                        HasDuration = !string.IsNullOrEmpty(UserExamResult.DurationText);
                        // Results show only for an actual exam result, and then only if they are
                        // released or the current user is an admin. For example, IsExamResult true
                        // with ExamResultVisible false shows results to an admin only.
                        ResultIsVisible = (UserExamResult.ExamResultVisible || _workContext.CurrentUser.IsAdmin) && UserExamResult.IsExamResult;
                        PointAndOrderTitle = UserExamResult.IsExamResult ? "Puan-Sıralama" : "Puan";
                        // The date uses the current culture for the month name. With no date the
                        // suffix is empty, so the messages below end after their prefix.
                        string resultMessage = UserExamResult.ExamResultVisibleDate.HasValue ? UserExamResult.ExamResultVisibleDate.Value.ToString("dd MMMM yyyy - HH:mm") + " tarihinden ititbaren görüntülenebilir" : "";
                        // The answer key and ranking texts carry the release date only while an
                        // exam result is still hidden. Otherwise the answer key gets a plain title
                        // and the ranking message is empty.
                        AnswerKeyVisibilityMessage = UserExamResult.IsExamResult && !UserExamResult.ExamResultVisible ? $"Cevap anahtarı {resultMessage}" : $"Cevap Anahtarı";
                        OrderVisibilityMessage = UserExamResult.IsExamResult && !UserExamResult.ExamResultVisible ? $"Sıralama bilgileri {resultMessage}" : "";
                        // Runs last because it reads ScoreTypeResults from the loaded result.
                        SetGroupings();

                    }
                    else
                    {
                        await _navigationService.Close(this);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in loading or building closes the page first and only then logs the
                // exception.
                await _navigationService.Close(this);
                Logs.Log(e);
            }
        }
        private void SetGroupings()
        {
            // Groups score results by score type and uses the first item of each group as its
            // header. A group is never empty, so the header is never null. A null ScoreTypeResults
            // yields an empty collection rather than an exception.
            IEnumerable<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> scores = (UserExamResult.ScoreTypeResults ?? Enumerable.Empty<ScoreTypeResultModel>()).GroupBy(scoretype => scoretype.ScoreType).Select(scoreTypeGroup => new Grouping<ScoreTypeResultModel, ScoreTypeResultModel>(scoreTypeGroup.FirstOrDefault(), scoreTypeGroup));
            GroupedScores = new ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>>(scores);
        }
        public ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> GroupedScores
        {
            get
            {
                return _groupedScores;
            }
            set
            {
                if (Equals(_groupedScores, value))
                    return;
                SetProperty(ref _groupedScores, value);
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command instance; the other commands do the
        /// same.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
               {
                   await _navigationService.Close(this);
               });
            }
        }
        public ICommand ShareCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Joins one entry per score type, then a separator, then the correct, wrong
                    // and empty counts of each lesson. The score part is left empty when
                    // ScoreTypeResults is null. The "##.000" format always prints three decimals
                    // but no leading zero, so 5.5 gives "5.500" and 0.25 gives ".250".
                    var shareText = $"{(UserExamResult.ScoreTypeResults != null ? String.Join(" - ", UserExamResult.ScoreTypeResults.Select(x => $"❖ {x.ScoreType} Puanı : {x.Score.ToString("##.000")}")) : "")} -- {String.Join(" - ", UserExamResult.LessonModels.Select(x => $" ◆ {x.LessonName} : Doğru :{x.CorrectAnswerCount.ToString()} - Yanlış : {x.WrongAnswerCount.ToString()} - Boş : {x.NullAnswerCount.ToString()}"))}";
                    // Opens the platform share sheet with the built text and the exam name as the
                    // title.
                    await Share.RequestAsync(new ShareTextRequest()
                    {
                        Text = shareText,
                        Title = UserExamResult.ExamName
                    });
                });
            }
        }

        public ICommand ShowSolutionCommand
        {
            get
            {
                return new Command<UserAnswerModel>(async (userAnswer) =>
                {
                    // The solution is looked up by the tapped answer's question id. A video is
                    // chosen over an image, and a toast is shown when neither is available.
                    SolutionModel solutionModel = await _bookService.GetQSolution(userAnswer.QuestionId);

                    if (solutionModel.IsVideoApproved)
                    {
                        // Both solution pages receive a tuple whose first item is 0, together with
                        // the fetched solution.
                        await _navigationService.Navigate<VideoSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, solutionModel));
                    }
                    else if (solutionModel.HasImageSolution)
                    {
                        await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, solutionModel));
                    }
                    else
                    {
                        UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
                    }
                });
            }
        }


        public ICommand ToDetailCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Groups lessons by the lesson object itself, so each lesson becomes a header
                    // whose items are its own UserAnswers. The grouping relies on the model's
                    // equality, so separate lesson objects stay separate groups unless that
                    // equality merges them.
                    ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>> groupedupcomingTests = new ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>(UserExamResult.LessonModels.GroupBy(book => book).Select(
                           classGroup => new Grouping<PreviewExamResultLessonModel, UserAnswerModel>
                           (classGroup.Key, classGroup.Key.UserAnswers)));
                    await _navigationService.Navigate<ExamResultDetailViewModel, ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>>(groupedupcomingTests);
                });
            }
        }

        public ICommand ToResultChartsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The loading dialog stays up until the navigation to the charts page
                    // completes, and it receives the lesson list itself.
                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                    {
                        await _navigationService.Navigate<ExamResultChartsViewModel, List<PreviewExamResultLessonModel>>(UserExamResult.LessonModels);
                    }
                });
            }
        }
    }
}
