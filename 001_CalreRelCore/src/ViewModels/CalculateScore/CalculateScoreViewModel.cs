/*
 * Backs a score-calculation screen: it loads the exam score models, keeps one selected, and
 * exposes that model's lessons across all its sections for editing. Initialize loads the models
 * and selects the first; SelectScoreTypeCommand re-runs the same selection path through FetchData,
 * which flags the chosen model and rebuilds LessonsBySection. CalculateScoreCommand turns the
 * current lessons and SelectedScoreModel into a UserExamResult and navigates to
 * ScoreResultViewModel with it. LessonsBySection, SelectedScoreModel and CalculateScoreModels are
 * the shared state that both commands depend on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using CalculateScoreModel = CalreRel.Core.Models.CalculateScore.CalculateScoreModel;
using ScoreTypeModel = CalreRel.Core.Models.Exam.ScoreTypeModel;
using TryingExamLessonModel = CalreRel.Core.Models.CalculateScore.TryingExamLessonModel;
using TryingExamSectionModel = CalreRel.Core.Models.CalculateScore.TryingExamSectionModel;

namespace CalreRel.Core.ViewModels.CalculateScore
{
    public partial class CalculateScoreViewModel : MvxViewModel
    {
        private ObservableCollection<CalculateScoreModel> _calculateScoreModels;
        private ICalculateScoreService _calculateScoreService;
        private int _itemCount;
        private ObservableCollection<TryingExamLessonModel> _lessonsBySection;
        private CalculateScoreModel _selectedScoreModel;
        private ObservableCollection<TryingExamSectionModel> _tryingExamSections;


        public CalculateScoreViewModel(IMvxNavigationService navigationService, ICalculateScoreService calculateScoreService)
        {
            _navigationService = navigationService;
            _calculateScoreService = calculateScoreService;
        }

        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
                Thread.Sleep(200);
                // An empty result makes First() below throw InvalidOperationException, which lands
                // in the catch, so nothing is selected.
                CalculateScoreModels = await _calculateScoreService.GetCalculateScoreModels(1);
                await SelectScoreType(CalculateScoreModels.First());

            }
            catch (Exception ex)
            {
            }
        }

        public ICommand SelectScoreTypeCommand => new Command<CalculateScoreModel>(async csm => await SelectScoreType(csm));

        /// <summary>
        /// Runs synchronously and returns an already completed task, so awaiting it adds no delay.
        /// </summary>
        private Task SelectScoreType(CalculateScoreModel selectedScoreType)
        {
            SelectedScoreModel = selectedScoreType;
            FetchData(selectedScoreType);
            return Task.FromResult(0);
        }

        public ICommand CalculateScoreCommand => new Command(async () => await CalculateScore());

        private async Task CalculateScore()
        {
            try
            {
                // Initializers run in the order written, so GetUserScores fills each lesson's
                // NetCount before GetLessonStatistics copies it.
                var userExamResult = new UserExamResult
                {
                    ResultDate = DateTime.Now,
                    UserScores =
                        GetUserScores(LessonsBySection.ToList()),
                    UserLessonStatistics = GetLessonStatistics(LessonsBySection.ToList()),
                    TryingExamCategoryId = SelectedScoreModel.ExamId
                };
                await _navigationService.Navigate<ScoreResultViewModel, UserExamResult>(userExamResult);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Produces one statistic per lesson in list order; NetCount is only meaningful if
        /// GetUserScores has already run on the same lesson objects.
        /// </summary>
        private List<UserLessonStatistic> GetLessonStatistics(List<TryingExamLessonModel> lessonList) =>
            lessonList.Select(tryingExamLessonModel => new UserLessonStatistic
            {
                LessonName = tryingExamLessonModel.Name,
                CorrectAnswerCount = tryingExamLessonModel.TrueAnswerCount,
                WrongAnswerCount = tryingExamLessonModel.WrongAnswerCount,
                AppLessonId = tryingExamLessonModel.LessonId,
                NetCount = tryingExamLessonModel.NetCount
            }).ToList();

        /// <summary>
        /// Builds one score per score type of the selected model, starting from its BaseScore and
        /// adding each lesson's net weighted by that lesson's coefficient for the type (1.0 when
        /// none matches). Example: BaseScore 100, TrueAnswerCount 30, WrongAnswerCount 8,
        /// FactorConstant 4 and coefficient 3.3 give deduction 8/4 = 2, net 28 and score 100 + 28 ×
        /// 3.3 = 192.4.
        /// </summary>
        private List<UserScoreModel> GetUserScores(List<TryingExamLessonModel> lessonList)
        {
            var userScores = new List<UserScoreModel>();
            foreach (ScoreTypeModel scoreTypeModel in SelectedScoreModel.ScoreTypes)
            {
                var userScoreModel = new UserScoreModel
                {
                    ScoreTypeName = scoreTypeModel.Name,
                    Score = scoreTypeModel.BaseScore,
                    ScoreTypeId = scoreTypeModel.ScoreTypeId
                };
                foreach (var tryingExamLessonModel in lessonList)
                {
                    double coefficient = 1.0;
                    if (tryingExamLessonModel.Coefficients.Any(x => x.ScoreTypeModelId == scoreTypeModel.ScoreTypeId))
                    {
                        // Several coefficients for the same score type resolve to the first in
                        // list order.
                        coefficient = tryingExamLessonModel.Coefficients.Where(x => x.ScoreTypeModelId == scoreTypeModel.ScoreTypeId).Select(x => x.Coefficient).First();
                    }
                    // A FactorConstant of 0 means wrong answers cost nothing; the cast to double
                    // keeps fractions, e.g. 5 wrong with factor 4 deducts 1.25, not 1.
                    var deductFromTrue = scoreTypeModel.FactorConstant != 0 ? (double)tryingExamLessonModel.WrongAnswerCount / scoreTypeModel.FactorConstant : 0;
                    userScoreModel.Score += (tryingExamLessonModel.TrueAnswerCount - deductFromTrue) * coefficient;
                    // Rounding after every lesson, not once at the end, keeps the running total at
                    // five decimal places.
                    userScoreModel.Score = Math.Round(userScoreModel.Score, 5);
                    // NetCount does not depend on the score type, so each pass rewrites the same
                    // value; with no score types it is never set.
                    tryingExamLessonModel.NetCount = tryingExamLessonModel.TrueAnswerCount - deductFromTrue;
                }
                userScores.Add(userScoreModel);
            }
            return userScores;
        }

        public int ItemCount
        {
            get { return _itemCount; }
            set
            {
                if (_itemCount == value) return;
                _itemCount = value;
                RaisePropertyChanged(() => ItemCount);
                RaisePropertyChanged(() => ItemCount);
            }
        }

        public ObservableCollection<TryingExamLessonModel> LessonsBySection
        {
            get => _lessonsBySection;
            set
            {
                if (_lessonsBySection != value)
                {
                    _lessonsBySection = value;
                    RaisePropertyChanged(() => LessonsBySection);
                }
                RaisePropertyChanged(() => LessonsBySection);
            }
        }

        public ObservableCollection<CalculateScoreModel> CalculateScoreModels
        {
            get => _calculateScoreModels;
            set
            {
                // Equals on collections compares references, so only assigning the very same
                // instance is skipped.
                if (Equals(CalculateScoreModels, value)) return;
                _calculateScoreModels = value;
                // Keeps ItemCount in step with the list size; a null value throws here after the
                // field was already replaced.
                ItemCount = _calculateScoreModels.Count;
                RaisePropertyChanged(() => CalculateScoreModels);
                RaisePropertyChanged(() => CalculateScoreModels);
            }
        }

        public ObservableCollection<TryingExamSectionModel> TryingExamSections
        {
            get => _tryingExamSections;
            set
            {
                if (Equals(TryingExamSections, value)) return;
                _tryingExamSections = value;
                RaisePropertyChanged(() => TryingExamSections);
                RaisePropertyChanged(() => TryingExamSections);
            }
        }

        public CalculateScoreModel SelectedScoreModel
        {
            get => _selectedScoreModel;
            set
            {
                if (Equals(_selectedScoreModel, value)) return;
                _selectedScoreModel = value;
                RaisePropertyChanged(() => SelectedScoreModel);
                RaisePropertyChanged(() => SelectedScoreModel);
            }
        }

        /// <summary>
        /// Walks every model so exactly the models equal to the selection, by ==, get IsSelected
        /// true and the rest false.
        /// </summary>
        private void FetchData(CalculateScoreModel selectedScoreType)
        {
            try
            {
                foreach (var calculateScoreModel in CalculateScoreModels)
                {
                    if (calculateScoreModel == selectedScoreType)
                    {
                        calculateScoreModel.IsSelected = true;
                        // Flattens the lessons of all sections in section order, so the screen
                        // shows one combined list.
                        var lessons = calculateScoreModel.Sections.SelectMany(x => x.Lessons);
                        // A new collection is assigned each time, replacing rather than merging
                        // the previous selection's lessons; if no model matches, the old list
                        // stays.
                        LessonsBySection = new MvxObservableCollection<TryingExamLessonModel>();
                        foreach (var tryingExamLessonModel in lessons)
                        {
                            LessonsBySection.Add(tryingExamLessonModel);
                        }
                    }
                    else
                    {
                        calculateScoreModel.IsSelected = false;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
