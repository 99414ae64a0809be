/*
 * Turns a chosen exam setup into a scored result and opens the result screen. Prepare stores the
 * incoming model and flattens its sections into one lesson list. The command then builds one score
 * per score type from each lesson's correct and wrong counts, and copies per-lesson statistics. It
 * hands the combined result to ScoreResultViewModel. The scoring pass writes NetCount back onto
 * the shared lesson objects, and the statistics pass reads it afterward.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core.Models.CalculateScore;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.UserResult;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using TryingExamLessonModel = CalreRel.Core.Models.CalculateScore.TryingExamLessonModel;
using TryingExamSectionModel = CalreRel.Core.Models.CalculateScore.TryingExamSectionModel;

namespace CalreRel.Core.ViewModels.CalculateScore
{
    public class CalculateViewModel : MvxViewModel<CalculateScoreModel>
    {
        private readonly IMvxNavigationService _navigationService;

        public CalculateViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Sets SelectedScoreModel before FetchData, because GetUserScores later reads the score
        /// types from it while the lessons come from LessonsBySection.
        /// </summary>
        public override void Prepare(CalculateScoreModel parameter)
        {
            SelectedScoreModel = parameter;
            FetchData(parameter);
        }

        /// <summary>
        /// A new Command is built on each property read. Each run creates a fresh result and
        /// navigates once.
        /// </summary>
        public System.Windows.Input.ICommand CalculateScoreCommand => new Xamarin.Forms.Command(async () => await CalculateScore());

        async Task CalculateScore()
        {
            try
            {
                // Object initializers run in written order, so GetUserScores sets each lesson's
                // NetCount before GetLessonStatistics copies it. Swapping these two lines would
                // copy stale NetCount values. Any exception during building or navigation is
                // caught and dropped, so the screen stays put.
                var result = new UserExamResult()
                {
                    ResultDate = DateTime.Now,
                    UserScores = GetUserScores(LessonsBySection.ToList()),
                    UserLessonStatistics = GetLessonStatistics(LessonsBySection.ToList()),
                    TryingExamCategoryId = SelectedScoreModel.ExamId
                };
                await _navigationService.Navigate<ScoreResultViewModel, UserExamResult>(result);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Produces one statistic per lesson, in list order, taking NetCount as the scoring pass
        /// last left it.
        /// </summary>
        private static List<UserLessonStatistic> GetLessonStatistics(IEnumerable<TryingExamLessonModel> lessonList)
        {
            var result = new List<UserLessonStatistic>();
            foreach (var lesson in lessonList)
            {
                var lessonStatic = new UserLessonStatistic()
                {
                    LessonName = lesson.Name,
                    CorrectAnswerCount = lesson.TrueAnswerCount,
                    WrongAnswerCount = lesson.WrongAnswerCount,
                    AppLessonId = lesson.LessonId,
                    NetCount = lesson.NetCount
                };
                result.Add(lessonStatic);
            }
            return result;
        }

        /// <summary>
        /// Each score starts at the type's BaseScore and adds each lesson's net times its
        /// coefficient, rounding to 5 decimals after every lesson. Example: BaseScore 100,
        /// FactorConstant 4, 30 correct, 8 wrong, coefficient 1.5 gives 8/4 = 2, net 28, score 100
        /// + 28 × 1.5 = 142. With no score types the result is empty and NetCount is left
        /// unchanged.
        /// </summary>
        private List<UserScoreModel> GetUserScores(List<TryingExamLessonModel> lessonList)
        {
            var result = new List<UserScoreModel>();
            foreach (var scoreType in SelectedScoreModel.ScoreTypes)
            {
                var userScore = new UserScoreModel()
                {
                    ScoreTypeName = scoreType.Name,
                    Score = scoreType.BaseScore,
                    ScoreTypeId = scoreType.ScoreTypeId
                };

                foreach (var lesson in lessonList)
                {
                    // A lesson with no coefficient for this score type counts at weight 1. When
                    // several match, the first one is used.
                    double coeff = 1;

                    //Coeff
                    if (lesson.Coefficients.Any(x => x.ScoreTypeModelId == scoreType.ScoreTypeId))
                        coeff = lesson.Coefficients
                            .Where(x => x.ScoreTypeModelId == scoreType.ScoreTypeId)
                            .Select(x => x.Coefficient)
                            .First();

                    //Factor
                    double wrongCount = scoreType.FactorConstant != 0 ? (double)lesson.WrongAnswerCount / scoreType.FactorConstant : 0;


                    userScore.Score += (lesson.TrueAnswerCount - wrongCount) * coeff;
                    //Round
                    userScore.Score = Math.Round(userScore.Score, 5);
                    // This is overwritten for each score type, so the value kept is the one from
                    // the last type in ScoreTypes.
                    lesson.NetCount = lesson.TrueAnswerCount - wrongCount;
                }

                result.Add(userScore);
            }

            return result;
        }


        /// <summary>
        /// Lessons from every section are joined in section order. The collection holds the same
        /// lesson objects as the parameter, so later NetCount writes show up in both.
        /// </summary>
        private void FetchData(CalculateScoreModel selectedScoreType)
        {
            Task.Delay(50);
            LessonsBySection = new MvxObservableCollection<TryingExamLessonModel>(selectedScoreType.Sections
                .SelectMany(x => x.Lessons));
        }

        int _itemCount;

        public int ItemCount
        {
            get => _itemCount;
            set
            {
                if (_itemCount == value)
                    return;

                _itemCount = value;
                RaisePropertyChanged(() => ItemCount);
            }
        }


        private ObservableCollection<TryingExamLessonModel> _lessonsBySection;

        public ObservableCollection<TryingExamLessonModel> LessonsBySection
        {
            get => _lessonsBySection;
            set
            {
                // A plain reference check: assigning the same collection again raises no change
                // notification.
                if (_lessonsBySection == value)
                {
                    return;
                }
                _lessonsBySection = value;
                RaisePropertyChanged(() => LessonsBySection);
            }
        }
        private ObservableCollection<CalculateScoreModel> _calculateScoreModels;

        public ObservableCollection<CalculateScoreModel> CalculateScoreModels
        {
            get => _calculateScoreModels;
            set
            {
                if (Equals(_calculateScoreModels, value))
                {
                    return;
                }
                _calculateScoreModels = value;
                // ItemCount is only updated here and always mirrors the size of the newly assigned
                // collection.
                ItemCount = _calculateScoreModels.Count;
                RaisePropertyChanged(() => CalculateScoreModels);
            }
        }
        private ObservableCollection<TryingExamSectionModel> _tryingExamSections;

        public ObservableCollection<TryingExamSectionModel> TryingExamSections
        {
            get => _tryingExamSections;
            set
            {
                if (Equals(_tryingExamSections, value))
                {
                    return;
                }
                _tryingExamSections = value;
                RaisePropertyChanged(() => TryingExamSections);
            }
        }
        private CalculateScoreModel _selectedScoreModel;

        public CalculateScoreModel SelectedScoreModel
        {
            get => _selectedScoreModel;
            set
            {
                if (Equals(_selectedScoreModel, value))
                {
                    return;
                }
                _selectedScoreModel = value;
                RaisePropertyChanged(() => SelectedScoreModel);
            }
        }
    }
}
