/*
 * Drives the exam result page: it receives an exam and/or a stored result, obtains or builds a
 * UserExamResult, and turns it into per-lesson bar charts and a grouped list of answers. Prepare
 * must run before Initialize, because LoadInitialData branches on the Exam and IsTryingExamResult
 * values that Prepare sets. For a finished exam with no stored result id, or an optik exam, the
 * result is built locally from the exam's questions, saved through the service and announced with
 * an "itemadded" message. ShowSolutionCommand loads the exam by id when needed and opens the
 * solution page for a tapped answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.Solution;
using DLToolkit.Forms.Controls;
using Microcharts;
using MvvmCross.Navigation;
using MvvmHelpers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Entry = Microcharts.Entry;

namespace CalreRel.Core.ViewModels.Exam
{
    public partial class ExamResultViewModel : BaseViewModel<Tuple<TryingExamModel,UserExamResult>>
    {
        public ExamResultViewModel(IMvxNavigationService navigationService, ITryingExamService tryingExamService)
        {
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
        } 

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;

                SetProperty(ref _isBusy, value);
            }
        }

        /// <summary>
        /// A new Command is built on every read, and each one reruns the whole load, including the
        /// local build and save branch when that branch applies.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await LoadInitialData());

        public UserExamResult UserExamResult
        {
            get => _userExamResult;
            set
            {
                if (Equals(_userExamResult, value)) return;
                SetProperty(ref _userExamResult, value);
            }
        }

        public TryingExamModel Exam
        {
            get => _exam;
            set
            {
                if (Equals(_exam, value))
                    return;
                SetProperty(ref _exam, value);
            }
        }

        /// <summary>
        /// Item1 may be null when only a stored result is shown; IsTryingExamResult is then false,
        /// so LoadInitialData skips the fetch and save step. HasDetail is only a first value here
        /// and is recomputed after loading.
        /// </summary>
        public override void Prepare(Tuple<TryingExamModel,UserExamResult> tryingExamResultModel)
        {
            Exam = tryingExamResultModel.Item1;
            UserExamResult = tryingExamResultModel.Item2;
            IsTryingExamResult = Exam != null;
            HasDetail = IsTryingExamResult; 
        }

        public bool IsTryingExamResult
        {
            get => _isTryingExamResult;
            set
            {
                if (_isTryingExamResult == value)
                    return;
                _isTryingExamResult = value;
                RaisePropertyChanged(() => IsTryingExamResult);
            }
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

        public bool HasDetail
        {
            get => _hasDetail;
            set
            {
                if (_hasDetail == value)
                    return;
                SetProperty(ref _hasDetail, value);
            }
        }

        public FlowObservableCollection<TryingExamResultModel> ResultCharts
        {
            get { return _resultCharts; }
            set
            {
                if (Equals(_resultCharts, value)) return;
                SetProperty(ref _resultCharts, value);
            }
        }

        public override async Task Initialize()
        {
            await LoadInitialData();
        }

        private async Task LoadInitialData()
        {
            try
            {
                // The IsBusy check drops a refresh that starts while a load is still running.
                if (IsBusy)
                    return;

                IsBusy = true;

                if (IsTryingExamResult)
                {
                    // The stored result is fetched only when a result id exists and the exam is
                    // not an optik one; in every other case a new result is built from the
                    // answered questions.
                    if (Exam.TryingExamResultId != null && !Exam.IsMobilOptik)
                    {
                        UserExamResult userAnswer = await _tryingExamService.GetTryingExamResult((int)Exam.TryingExamResultId);
                        UserExamResult = userAnswer;
                    }
                    else
                    {
                        // In the initializer UserScores comes before UserLessonStatistics, and
                        // that order matters: GetUserScores writes lesson.NetCount, which
                        // GetLessonStatistics then copies into each statistic.
                        var result = new UserExamResult()
                        {
                            TryingExamId = Exam.TryingExamId,
                            TryingExamCategoryId = Exam.TryingExamCategoryId,
                            DurationText = Exam.Timer?.DurationText,
                            ResultDate = DateTime.Now,
                            UserScores = GetUserScores(),
                            UserLessonStatistics = GetLessonStatistics(),
                            IsTryingExamResult = IsTryingExamResult
                        };
                        var response = await _tryingExamService.SaveExamResult(result);
                        // The message goes out only when the save returns something, but the
                        // locally built result is shown either way.
                        if (response != null)
                            MessagingCenter.Send(new NewItemAddedMessage(this, false, true), "itemadded");
                        UserExamResult = result;
                    }
                }
                // A null result at this point, whether from the fetch or from a stored result
                // never given, closes the page.
                if (UserExamResult != null)
                {
                    var resultCharts = new FlowObservableCollection<TryingExamResultModel>();

                    foreach (var resultObject in UserExamResult.UserLessonStatistics)
                    {
                        var entries = new List<Entry>();
                        // Each chart has four bars: correct, wrong, unanswered and net. The net
                        // bar's height is cast to int while its label keeps the full value, so a
                        // net of 17.75 draws a bar of 17 labelled "17.75" in invariant culture.
                        entries.AddRange(new List<Entry>(
                            new[]
                            {
                                new Entry(resultObject.CorrectAnswerCount)
                                {
                                    Label = T("examresultpage_label_correctanswercount"),
                                    ValueLabel = resultObject.CorrectAnswerCount.ToString(),
                                    Color = AppColors.TrueQuestionColor.ToSKColor()
                                },
                                new Entry(resultObject.WrongAnswerCount)
                                {
                                    Label = T("examresultpage_label_wronganswercount"),
                                    ValueLabel = resultObject.WrongAnswerCount.ToString(),
                                    Color = AppColors.WrongQuestionColor.ToSKColor()
                                },
                                new Entry(resultObject.NullAnswerCount)
                                {
                                    Label = T("examresultpage_label_nullanswercount"),
                                    ValueLabel = resultObject.NullAnswerCount.ToString(),
                                    Color = AppColors.NullQuestionColor.ToSKColor()
                                },
                                new Entry((int)resultObject.NetCount)
                                {
                                    Label = T("examresultpage_label_netcount"),
                                    ValueLabel = resultObject.NetCount.ToString(CultureInfo.InvariantCulture),
                                    Color = AppColors.NetQuestionColor.ToSKColor()
                                },
                            }));
                        resultCharts.Add(new TryingExamResultModel
                        {
                            Name = resultObject.LessonName,
                            Chart = new BarChart() { Entries = entries, LabelTextSize = 30, BackgroundColor = SKColor.Empty, MaxValue = resultObject.QuestionCount }
                        });
                    }
                    HasDuration = !string.IsNullOrEmpty(UserExamResult.DurationText);
                    // Detail stays available for an exam result even if no lesson holds any
                    // answers.
                    HasDetail = UserExamResult.UserLessonStatistics.Any(c => c.UserAnswers.Any()) || IsTryingExamResult;
                    ResultCharts = resultCharts;
                    // Each statistic is grouped by itself, so every distinct statistic becomes a
                    // header whose items are its own UserAnswers.
                    var classGroups = UserExamResult.UserLessonStatistics.GroupBy(book => book).Select(classGroup => new Grouping<UserLessonStatistic, UserAnswer>(classGroup.Key, classGroup.Key.UserAnswers));
                    GroupedQuestions = new ObservableCollection<Grouping<UserLessonStatistic, UserAnswer>>(classGroups);
                }
                else
                {
                    // IsBusy is reset after the close below, so a later load is not blocked.
                    await _navigationService.Close(this);
                }

                IsBusy = false;
            }
            catch (Exception)
            {
                // Any exception, including a failed fetch or save, closes the page without
                // resetting IsBusy.
                await _navigationService.Close(this); 
            }
        }

        public ObservableCollection<Grouping<UserLessonStatistic, UserAnswer>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(_groupedQuestions, value))
                    return;
                SetProperty(ref _groupedQuestions, value);
            }
        }
         
        private List<UserLessonStatistic> GetLessonStatistics()
        {
            var userLessonStatistics = new List<UserLessonStatistic>();
            foreach (var section in Exam.Sections)
            { 
                // Questions are matched to lessons by LessonId within the same section. A question
                // counts as correct when IsTrue, as wrong when solved but not true, and as
                // unanswered when not solved.
                userLessonStatistics.AddRange(section.Lessons.Select(lesson => new UserLessonStatistic
                {
                    LessonName = lesson.Name,
                    CorrectAnswerCount = section.Questions.Count(c => c.LessonId == lesson.LessonId && c.IsTrue),
                    WrongAnswerCount = section.Questions.Count(c => c.LessonId == lesson.LessonId && c.IsSolved && !c.IsTrue),
                    NullAnswerCount = section.Questions.Count(c => c.LessonId == lesson.LessonId && !c.IsSolved),
                    NetCount = lesson.NetCount,
                    AppLessonId = lesson.LessonId,
                    UserAnswers = GetUserAnswer(section.Questions.Where(c => c.LessonId == lesson.LessonId).ToList())
                }));
            }

            return userLessonStatistics;
        }

        private List<UserScoreModel> GetUserScores()
        {
            var userScores = new List<UserScoreModel>();
            foreach (var item in Exam.ScoreTypes)
            {
                var userScoreModel = new UserScoreModel
                {
                    ScoreTypeName = item.Name,
                    Score = item.BaseScore,
                    ScoreTypeId = item.ScoreTypeId
                };
                foreach (var section in Exam.Sections)
                    foreach (var lesson in section.Lessons)
                    {
                        // The first coefficient whose ScoreTypeModel.ScoreTypeId matches is used,
                        // but only if some coefficient's ScoreTypeModelId matches; otherwise the
                        // coefficient is 1.
                        var coefficient = lesson.Coefficients.Any(x => x.ScoreTypeModelId == item.ScoreTypeId) ? (lesson.Coefficients.Where(x => x.ScoreTypeModel.ScoreTypeId == item.ScoreTypeId).Select(x => x.Coefficient)).First() : 1;
                        // Wrong answers are divided by FactorConstant to give a penalty. A
                        // FactorConstant of 0 means wrong answers cost nothing.
                        var examWrongAnswerCount = item.FactorConstant != 0 ? section.Questions.Count(c => c.LessonId == lesson.LessonId && c.IsSolved && !c.IsTrue) / (double)item.FactorConstant : 0;
                        // Example: with 20 true questions, 8 wrong answers, a factor of 4 and a
                        // coefficient of 1.5, the score gains (20 - 8/4) * 1.5 = 27 on top of
                        // BaseScore.
                        userScoreModel.Score += (lesson.TrueQuestionCount - examWrongAnswerCount) * coefficient;
                        // NetCount is rewritten for every score type, so the value that remains
                        // comes from the last score type's factor. With no score types this method
                        // never sets it.
                        lesson.NetCount = section.Questions.Count(c => c.LessonId == lesson.LessonId && c.IsTrue) - examWrongAnswerCount;
                    }
                // The related exam's score of this type is added once, not once a lesson.
                userScoreModel.Score += Exam.RelatedExamResultModel?.RelatedExamScores?.FirstOrDefault(c => c.ScoreTypeId == item.ScoreTypeId)?.Score ?? 0;

                userScores.Add(userScoreModel);
            }
            return userScores;
        }

        private static List<UserAnswer> GetUserAnswer(IEnumerable<QuestionModel> questions) =>
            questions.Select(question => new UserAnswer
            {
                QuestionId = question.QuestionId,
                QuestionNumber = question.QuestionNumber,
                CorrectAnswer = question.CorrectAnswer,
                StudentAnswer = question.SelectedAnswer,
            }).ToList();

        /// <summary>
        /// Closing goes through the navigation service, just as the failure paths in
        /// LoadInitialData do.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>  
            await _navigationService.Close(this));

        /// <summary>
        /// The shared text is the result's ScoreString, with the exam name as the share title.
        /// </summary>
        public ICommand ShareCommand => new Command(async () => await Share.RequestAsync(new ShareTextRequest
        {
            Text = UserExamResult.ScoreString,
            Title = UserExamResult.TryingExamName
        })); 

        public ICommand ShowSolutionCommand => new Command<UserAnswer>(async userAnswer =>
        {
            // A stored result opened without its exam loads the exam by TryingExamId. If the
            // result has no id, or the load returns null, the tap does nothing.
            if (Exam == null)
                if (UserExamResult.TryingExamId != null)
                {
                    var tryingExamModel = await _tryingExamService.GetTryingExam((int)UserExamResult.TryingExamId);
                    Exam = tryingExamModel;
                }

            if (Exam == null)
                return;

            var questionFoundButHasNoSolution = false;
            foreach (var section in Exam.Sections)
            {
                foreach (var lesson in section.Lessons)
                {
                    // The tapped answer is found by QuestionId across every lesson of every
                    // section.
                    var question = lesson.Questions.FirstOrDefault(c => c.QuestionId == userAnswer.QuestionId);
                    if (question != null)
                    {
                        // A matching question with no solution ends the search without any
                        // navigation.
                        if (!question.HasSolution)
                        {
                            questionFoundButHasNoSolution = true;
                            break;
                        }
                        // The solution page gets the whole section's question list together with
                        // the chosen question.
                        await _navigationService.Navigate<SolutionViewModel, Tuple<List<QuestionModel>, QuestionModel>>(
                            new Tuple<List<QuestionModel>, QuestionModel>(section.Questions.ToList(), question));
                    }
                }

                if (questionFoundButHasNoSolution)
                    break;
            }
        });
    }
}
