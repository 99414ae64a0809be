/*
 * Loads one exam result by the Guid given to Prepare and turns it into bindable state for a
 * results page. That state is one bar chart per lesson, visibility flags, messages saying when the
 * answer key and ranking can be seen, questions grouped by lesson and scores grouped by score
 * type. Initialize fetches the result from the trying-exam service behind a loading dialog, and
 * the view model closes itself when the result is null or any step throws. The commands then reuse
 * the loaded result to share a text summary, open a question's solution or pass the grouped
 * questions to a detail page.
 */
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;
using CalreRel.Core.Localization;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using DLToolkit.Forms.Controls;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmHelpers;
using Xamarin.Essentials;
using Microcharts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using CalreRel.Core.Services.Helpers;
using Entry = Microcharts.Entry;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    /// <summary>
    /// The Guid type argument is the navigation parameter that arrives through Prepare and
    /// identifies which exam result to load.
    /// </summary>
    public class ExamResultViewModel : BaseViewModel<Guid>
    {
        /// <summary>
        /// Services supplied through the constructor: navigation opens and closes pages, the
        /// trying-exam service fetches the result, and the work context supplies the current user
        /// for the admin check.
        /// </summary>
        readonly IMvxNavigationService _navigationService;
        readonly ITryingExamService _tryingExamService;
        readonly IWorkContext _workContext;

        public ExamResultViewModel(IMvxNavigationService navigationService,
            ITryingExamService tryingExamService,
            IWorkContext workContext)
        {
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
            _workContext = workContext;
        }


        Models.OnlineExam.ExamResultModel _userExamResult;
        public Models.OnlineExam.ExamResultModel UserExamResult
        {
            get => _userExamResult;
            set
            {
                if (Equals(_userExamResult, value))
                    return;
                SetProperty(ref _userExamResult, value);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so this Guid is already set when Initialize
        /// passes it to GetExamResult.
        /// </summary>
        Guid _examResultGuid;
        public Guid ExamResultGuid
        {
            get => _examResultGuid;
            set
            {
                if (_examResultGuid == value)
                    return;
                _examResultGuid = value;
                RaisePropertyChanged(() => ExamResultGuid);
            }
        }
        public override void Prepare(Guid guid)
        {
            ExamResultGuid = guid;
        }

        /// <summary>
        /// True only when the loaded result has a non-empty DurationText, so a null or empty text
        /// hides the duration.
        /// </summary>
        bool _hasDuration;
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

        bool _resultIsVisible;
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

        /// <summary>
        /// Holds one chart model per lesson, and it is replaced as a whole only after every
        /// lesson's chart has been built.
        /// </summary>
        FlowObservableCollection<TryingExamResultModel> _resultCharts;
        public FlowObservableCollection<TryingExamResultModel> ResultCharts
        {
            get => _resultCharts;
            set
            {
                if (Equals(ResultCharts, value))
                    return;

                SetProperty(ref _resultCharts, value);
            }
        }

        /// <summary>
        /// Empty unless the result is an exam result whose results are not yet visible, in which
        /// case it names the date from which ranking can be seen.
        /// </summary>
        string _orderVisibilityMessage;
        public string OrderVisibilityMessage
        {
            get => _orderVisibilityMessage;
            set
            {
                if (string.Equals(_orderVisibilityMessage, value, StringComparison.Ordinal))
                    return;
                _orderVisibilityMessage = value;
                RaisePropertyChanged(() => OrderVisibilityMessage);
            }
        }

        string _pointAndOrderTitle;
        public string PointAndOrderTitle
        {
            get => _pointAndOrderTitle;
            set
            {
                if (string.Equals(_pointAndOrderTitle, value, StringComparison.Ordinal))
                    return;
                _pointAndOrderTitle = value;
                RaisePropertyChanged(() => PointAndOrderTitle);
            }
        }

        string _answerKeyVisibilityMessage;
        public string AnswerKeyVisibilityMessage
        {
            get => _answerKeyVisibilityMessage;
            set
            {
                if (string.Equals(_answerKeyVisibilityMessage, value, StringComparison.Ordinal))
                    return;
                _answerKeyVisibilityMessage = value;
                RaisePropertyChanged(() => AnswerKeyVisibilityMessage);
            }
        }

        /// <summary>
        /// Fetches the result and derives every bound property from it in a fixed order: charts,
        /// flags, title, messages, then the two groupings.
        /// </summary>
        public async override Task Initialize()
        {
            try
            {
                // The loading dialog is disposed when the using block exits, even on an exception,
                // so it is gone before the catch block closes the page.
                using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
                {
                    UserExamResult = await _tryingExamService.GetExamResult(ExamResultGuid);

                    if (UserExamResult != null)
                    {
                        FlowObservableCollection<TryingExamResultModel> collection =
                            new FlowObservableCollection<TryingExamResultModel>();
                        // Builds four bars per lesson: correct, wrong and blank counts, then the
                        // net value, each with its own app color.
                        foreach (PreviewExamResultLessonModel book in UserExamResult.LessonModels)
                        {
                            List<Entry> Entries = new List<Microcharts.Entry>();
                            // The net bar's height comes from NetCount cast to int, which
                            // truncates toward zero: a net of 7.75 draws a bar of 7 while its
                            // label, formatted with the invariant culture, still reads 7.75.
                            Entries.AddRange(new List<Entry>()
                        {
                            new Entry(book.CorrectAnswerCount)
                            {
                                // T looks up the localized bar label by key, so these texts follow
                                // the app language, unlike the literal texts set further down.
                                Label = T("examresultpage_label_correctanswercount"),
                                ValueLabel = book.CorrectAnswerCount.ToString(),
                                Color = AppColors.TrueQuestionColor.ToSKColor()
                            },
                            new Entry(book.WrongAnswerCount)
                            {
                                Label = T("examresultpage_label_wronganswercount"),
                                ValueLabel = book.WrongAnswerCount.ToString(),
                                Color = AppColors.WrongQuestionColor.ToSKColor()
                            },
                            new Entry(book.NullAnswerCount)
                            {
                                Label = T("examresultpage_label_nullanswercount"),
                                ValueLabel = book.NullAnswerCount.ToString(),
                                Color = AppColors.NullQuestionColor.ToSKColor()
                            },
                            new Entry((int) book.NetCount)
                            {
                                Label = T("examresultpage_label_netcount"),
                                ValueLabel = book.NetCount.ToString(CultureInfo.InvariantCulture),
                                Color = AppColors.NetQuestionColor.ToSKColor()
                            }
                        });

                            // MaxValue is the lesson's answer count, so bars scale against the
                            // number of questions: with 40 answers, 30 correct fills three
                            // quarters of the chart height.
                            collection.Add(new TryingExamResultModel()
                            {
                                Name = book.LessonName,
                                Chart = new BarChart()
                                {
                                    Entries = Entries,
                                    LabelTextSize = 30,
                                    BackgroundColor = SKColor.Empty
                                    ,
                                    MaxValue = book.UserAnswers.Count
                                }
                            });
                        }

                        HasDuration = !string.IsNullOrEmpty(UserExamResult.DurationText);
                        // An admin sees results even when ExamResultVisible is false, but only for
                        // an exam result: with IsExamResult false this is false for everyone.
                        ResultIsVisible =
                            (UserExamResult.ExamResultVisible || _workContext.CurrentUser.IsAdmin)
                            && UserExamResult.IsExamResult;

                        // Exam results get a title that includes ranking, and any other result
                        // shows only points.
                        PointAndOrderTitle = UserExamResult.IsExamResult ? "Puan-Sıralama" : "Puan";

                        // The visible date is formatted with the current culture, so the month
                        // name follows the device language; without a date it is empty and the
                        // messages below end after their leading words.
                        var date = UserExamResult.ExamResultVisibleDate.HasValue
                            ?
                            $"{UserExamResult.ExamResultVisibleDate.Value.ToString("dd MMMM yyyy - HH:mm")} tarihinden ititbaren görüntülenebilir"
                            : "";
                        // The answer-key and ranking messages share one condition: an exam result
                        // whose results are not yet visible; otherwise both are empty strings.
                        AnswerKeyVisibilityMessage = UserExamResult.IsExamResult
                                          && !UserExamResult.ExamResultVisible
                            ? $"Cevap anahtarı {date}"
                            : "";
                        OrderVisibilityMessage = UserExamResult.IsExamResult
                                                 && !UserExamResult.ExamResultVisible
                            ? $"Sıralama bilgileri {date}"
                            : "";

                        ResultCharts = collection;
                        // Grouping each lesson by itself gives one group per distinct lesson,
                        // keyed by that lesson, whose items are its UserAnswers, so a list can
                        // show lessons as headers with their answers beneath.
                        var orderedQuestions = UserExamResult.LessonModels
                             .GroupBy(book => book)
                        .Select(classGroup => new Grouping<PreviewExamResultLessonModel, UserAnswerModel>(classGroup.Key, classGroup.Key.UserAnswers));

                        GroupedQuestions = new ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>(orderedQuestions);

                        // A null ScoreTypeResults becomes an empty sequence; results are grouped
                        // by ScoreType, and each header is the first result in its group, which
                        // exists because groups are never empty.
                        var orderedScores = (UserExamResult.ScoreTypeResults ?? Enumerable.Empty<ScoreTypeResultModel>())
                      .GroupBy(scoretype => scoretype.ScoreType)
                      .Select(scoreTypeGroup => new Grouping<ScoreTypeResultModel, ScoreTypeResultModel>(scoreTypeGroup.FirstOrDefault(), scoreTypeGroup));

                        GroupedScores = new ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>>(orderedScores);
                    }
                    else
                    {
                        /*sonucu alınamıyor ise ekranı terk ediyoruz */
                        await _navigationService.Close(this);
                    }
                }
            }
            catch (Exception)
            {
                /*sonucu alınamıyor ise ekranı terk ediyoruz */
                await _navigationService.Close(this);
            }
        }

        ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>> _groupedQuestions;
        public ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(GroupedQuestions, value))
                    return;

                SetProperty(ref _groupedQuestions, value);
            }
        }

        ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> _groupedScores;
        public ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> GroupedScores
        {
            get => _groupedScores;
            set
            {
                if (Equals(GroupedScores, value))
                    return;

                SetProperty(ref _groupedScores, value);
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command, and running it closes this page.
        /// </summary>
        public ICommand CloseCommand =>
            new Command(async () =>
            {
                await _navigationService.Close(this);
            });

        public ICommand ShareCommand =>
            new Command(async () =>
            {
                // Builds one line of text: each score type as "❖ type Puanı : score" joined by " -
                // ", then " -- ", then each lesson with its correct, wrong and blank counts; with
                // no score results the text starts with " -- ".
                var score = $"{(UserExamResult.ScoreTypeResults != null ? string.Join($" - ", UserExamResult.ScoreTypeResults.Select(x => $"❖ {x.ScoreType} Puanı : {x.Score}")) : "")} -- {string.Join(" - ", UserExamResult.LessonModels.Select(x => $" ◆ {x.LessonName} : Doğru :{x.CorrectAnswerCount} - Yanlış : {x.WrongAnswerCount} - Boş : {x.NullAnswerCount}"))}";
                // Hands the summary to the platform share sheet through Xamarin.Essentials, with
                // the exam name as its title.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = score,
                    Title = UserExamResult.ExamName
                });
            });

        public ICommand ShowSolutionCommand =>
            new Command<UserAnswerModel>(async userAnswer =>
            {
                // Opens the solution page for the tapped answer, passing only its QuestionId as
                // the navigation parameter.
                await _navigationService.Navigate<QSolutionViewModel, int>(userAnswer.QuestionId);
            });

        public ICommand ToDetailCommand =>
            new Command(async () =>
            {
                // Passes the same GroupedQuestions instance to the detail page, so it receives
                // whatever Initialize last set, or null if loading did not reach that step.
                await _navigationService.Navigate<ExamResultDetailViewModel, ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>>(GroupedQuestions);
            });
    }
}
