/*
 * Loads the user's exam statistics from the exam service and turns them into a list of past
 * results plus one Microcharts line chart per score type or lesson, grouped by exam category.
 * GetUserScores keeps the raw score and net chart lists in private fields, then derives the
 * distinct categories for each and selects the first. Each selection setter filters the raw list
 * by CategoryId and rebuilds the bound chart collection through SetUserScoreChart or SetNetCharts.
 * Because the setters read the raw fields, those fields must be filled before any category is
 * selected. Two commands open a result's detail page, or delete a result after confirmation and
 * broadcast an "itemadded" message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.OnlineExam;
using Microcharts;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SkiaSharp;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.UserStatistics
{
    public partial class UserStatisticsViewModel : BaseViewModel
    {
        /// <summary>
        /// Point colours: better-than-average is used above the upper midpoint, below-the-average
        /// under the lower midpoint, and average for everything in between.
        /// </summary>
        private readonly SKColor _average = SKColor.Parse("#F8C238");
        private readonly SKColor _belowTheAverage = SKColor.Parse("#F94113");
        private readonly SKColor _betterThanAverage = SKColor.Parse("#3F6E1B");
        private MvxObservableCollection<ExamCategoryModel> _scoreExamCategories;
        private ExamCategoryModel _selectedNetExamCategory;
        private ExamCategoryModel _selectedScoreExamCategory;
        /// <summary>
        /// Used both to load the statistics and to delete a single result by its Guid.
        /// </summary>
        private readonly IExamService _tryingExamService;
        private MvxObservableCollection<UserExamResult> _userExamResults;
        /// <summary>
        /// Charts currently bound to the view for the selected net category, rebuilt on every
        /// selection.
        /// </summary>
        private MvxObservableCollection<UserNetChartModel> _userNetChartModel;
        /// <summary>
        /// Unfiltered net chart data from the service, kept so that each category change can filter
        /// it again.
        /// </summary>
        private MvxObservableCollection<UserNetChartModel> _userNetCharts;
        private MvxObservableCollection<ExamCategoryModel> _userNetExamCategories;
        /// <summary>
        /// Charts currently bound to the view for the selected score category.
        /// </summary>
        private MvxObservableCollection<UserScoreChartModel> _userScoreChartModels;
        /// <summary>
        /// Unfiltered score chart data from the service, filtered again on each score category
        /// selection.
        /// </summary>
        private MvxObservableCollection<UserScoreChartModel> _userScoreCharts;

        /// <summary>
        /// The colour fields are assigned here again with the same values they were initialised
        /// with.
        /// </summary>
        public UserStatisticsViewModel(IMvxNavigationService navigationService, IExamService tryingExamService,
            IWorkContext workContext)
        {
            _betterThanAverage = SKColor.Parse("#3F6E1B");
            _average = SKColor.Parse("#F8C238");
            _belowTheAverage = SKColor.Parse("#F94113");
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
            _workContext = workContext;
        }

        /// <summary>
        /// Awaits the full load, so the result list and both chart sets are filled by the time
        /// initialisation finishes.
        /// </summary>
        public override async Task Initialize()
        {
            await GetUserScores();
        }

        public ICommand SelectUserScoreCommand
        {
            get
            {
                // Each read of the property builds a new Command; the parameter is the tapped
                // result, and its Guid is passed to the result page.
                return new Command<UserExamResult>(async (param) =>
                {
                    // Loading
                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                    {
                        // The loading dialog is disposed, and so hidden, only after the navigation
                        // task completes.
                        await _navigationService.Navigate<ExamResultViewModel, Guid>(param.Guid);
                    }
                });
            }
        }

        public ICommand DeleteUserScoreCommand
        {
            get
            {
                return new Command<UserExamResult>(async (param) =>
                {
                    // Nothing is deleted unless the user confirms.
                    var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Message = "Bu kaydı silmek istediğine emin misin?",
                        OkText = T("common_yes"),
                        CancelText = T("common_no")
                    });
                    if (result)
                    {
                        var deleteResult = await _tryingExamService.DeleteScore(param.Guid);
                        if (deleteResult.IsSuccess)
                        {
                            // The list is not edited locally; the message with the "itemadded" key
                            // tells listeners to refresh.
                            MessagingCenter.Send(new NewItemAddedMessage(this, false, true), "itemadded");
                        }

                        // The service's description is shown whether or not the delete succeeded.
                        await UserDialogs.Instance.AlertAsync(deleteResult.Description, null, "Tamam");
                    }
                });
            }
        }

        public MvxObservableCollection<UserNetChartModel> UserNetChartModels
        {
            get { return _userNetChartModel; }

            set
            {
                // Skips the notifications when the same instance is assigned again.
                if (Equals(UserNetChartModels, value))
                {
                    return;
                }

                _userNetChartModel = value;
                RaisePropertyChanged(() => UserNetChartModels);
                // Change is raised twice, once through the expression and once through the
                // PropertyNames constant; every setter in the class does the same.
                RaisePropertyChanged(PropertyNames.UserNetChartModels);
            }
        }

        public MvxObservableCollection<ExamCategoryModel> UserNetExamCategories
        {
            get { return _userNetExamCategories; }

            set
            {
                if (Equals(_userNetExamCategories, value))
                {
                    return;
                }

                _userNetExamCategories = value;
                RaisePropertyChanged(PropertyNames.UserNetExamCategories);
                RaisePropertyChanged(() => UserNetExamCategories);
            }
        }

        public ExamCategoryModel SelectedNetExamCategory
        {
            get { return _selectedNetExamCategory; }

            set
            {
                if (Equals(_selectedNetExamCategory, value))
                {
                    return;
                }

                // The value must not be null while _userNetCharts has items, because the filter
                // reads its CategoryId; _userNetCharts must already be set.
                _selectedNetExamCategory = value;
                RaisePropertyChanged(PropertyNames.SelectedNetExamCategory);
                // Rebuilds UserNetChartModels from only this category's entries before the change
                // for the selection itself is raised.
                SetNetCharts(_userNetCharts.Where(x => x.CategoryId == _selectedNetExamCategory.CategoryId).ToList());
                RaisePropertyChanged(() => SelectedNetExamCategory);
            }
        }

        private void GetUserNetCharts()
        {
            try
            {
                // Replaces the collection instead of clearing it, so a reload starts from an empty
                // category list.
                UserNetExamCategories = new MvxObservableCollection<ExamCategoryModel>();

                if (_userNetCharts.Count > 0)
                {
                    // Builds one category per distinct CategoryId and keeps the name from the
                    // first entry; for example, entries with categories 1, 1, 2 give the list [1,
                    // 2].
                    List<ExamCategoryModel> examCategoryList = _userNetCharts.Select(x => new ExamCategoryModel
                        {
                            CategoryId = x.CategoryId,
                            CategoryName = x.CategoryName
                        }).ToList().GroupBy(x => x.CategoryId)
                        .Select(x => x.FirstOrDefault()).ToList();

                    bool selectFirstItem = true;
                    foreach (var category in examCategoryList)
                    {
                        UserNetExamCategories.Add(category);

                        if (selectFirstItem)
                        {
                            // Selecting the first category runs the setter, which builds its
                            // charts right away; later categories are only added to the list.
                            SelectedNetExamCategory = category;
                        }

                        selectFirstItem = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null _userNetCharts, is only written to the console,
                // and whatever was added before it stays.
                Console.WriteLine(ex);
            }
        }

        public MvxObservableCollection<UserScoreChartModel> UserScoreChartModels
        {
            get { return _userScoreChartModels; }

            set
            {
                if (Equals(_userScoreChartModels, value))
                {
                    return;
                }

                _userScoreChartModels = value;
                RaisePropertyChanged(PropertyNames.UserScoreChartModels);
                RaisePropertyChanged(() => UserScoreChartModels);
            }
        }

        public MvxObservableCollection<ExamCategoryModel> ScoreExamCategories
        {
            get { return _scoreExamCategories; }

            set
            {
                if (Equals(_scoreExamCategories, value))
                {
                    return;
                }

                _scoreExamCategories = value;
                RaisePropertyChanged(PropertyNames.ScoreExamCategories);
                RaisePropertyChanged(() => ScoreExamCategories);
            }
        }

        public ExamCategoryModel SelectedScoreExamCategory
        {
            get { return _selectedScoreExamCategory; }

            set
            {
                if (Equals(_selectedScoreExamCategory, value))
                {
                    return;
                }

                _selectedScoreExamCategory = value;
                RaisePropertyChanged(PropertyNames.SelectedScoreExamCategory);
                // Filters the raw score data by the new category's CategoryId and rebuilds the
                // score charts; this needs a non-null value whenever _userScoreCharts has items.
                SetUserScoreChart(_userScoreCharts.Where(x => x.CategoryId == _selectedScoreExamCategory.CategoryId)
                    .ToList());
                RaisePropertyChanged(() => SelectedScoreExamCategory);
            }
        }


        private void GetUserScoreCharts()
        {
            try
            {
                // Works the same way as GetUserNetCharts, but for score charts: distinct
                // categories by CategoryId, and the first one is selected.
                ScoreExamCategories = new MvxObservableCollection<ExamCategoryModel>();

                if (_userScoreCharts.Count > 0)
                {
                    var result = _userScoreCharts.Select(x => new ExamCategoryModel
                        {
                            CategoryId = x.CategoryId,
                            CategoryName = x.CategoryName
                        }).ToList().GroupBy(x => x.CategoryId)
                        .Select(x => x.FirstOrDefault()).ToList();

                    bool selectFirstItem = true;
                    foreach (var scoreType in result)
                    {
                        ScoreExamCategories.Add(scoreType);
                        if (selectFirstItem)
                        {
                            // This assignment triggers SetUserScoreChart for the first category.
                            SelectedScoreExamCategory = scoreType;
                        }

                        selectFirstItem = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public MvxObservableCollection<UserExamResult> UserExamResults
        {
            get { return _userExamResults; }

            set
            {
                if (Equals(_userExamResults, value))
                {
                    return;
                }

                _userExamResults = value;
                RaisePropertyChanged(PropertyNames.UserExamResults);
                RaisePropertyChanged(() => UserExamResults);
            }
        }

        public async Task GetUserScores()
        {
            // If the result is null, the properties and fields keep their previous values.
            var result = await _tryingExamService.GetUserStatistics();
            if (result != null)
            {
                // The raw lists are stored before the category builders run, because the selection
                // setters called from those builders read them.
                UserExamResults = result.UserExamResults;
                _userNetCharts = result.UserNetChartModels;
                _userScoreCharts = result.UserScoreChartModels;
                GetUserNetCharts();
                GetUserScoreCharts();
            }
        }

        // Score Chart

        public void SetUserScoreChart(List<UserScoreChartModel> scoreList)
        {
            try
            {
                // A new collection is bound for every selection, so charts from the previous
                // category disappear.
                UserScoreChartModels = new MvxObservableCollection<UserScoreChartModel>();

                foreach (var model in scoreList)
                {
                    // Score types with no scores are skipped; Average would throw on an empty
                    // sequence.
                    if (model.UserScoreList.Count > 0)
                    {
                        var chartModel = new UserScoreChartModel()
                        {
                            ScoreTypeName = model.ScoreTypeName
                        };

                        var entries = new ChartEntry[model.UserScoreList.Count];

                        int counter = 0;

                        // Thresholds are the midpoints between the average and each extreme.
                        // Scores 40, 60, 80 give average 60, top 70 and bottom 50, so 80 is
                        // coloured better, 40 below, and 60 average.
                        double average = model.UserScoreList.Select(x => x.Score).Average();
                        double max = model.UserScoreList.Select(x => x.Score).Max();
                        double min = model.UserScoreList.Select(x => x.Score).Min();
                        // If all scores are equal, both thresholds equal the value, nothing is
                        // strictly above or below, and every point gets the average colour.
                        double topAverage = (max + average) / 2;
                        double bottomAverage = (min + average) / 2;

                        foreach (var userScoreModel in model.UserScoreList)
                        {
                            // ChartEntry takes a float, so the score is narrowed.
                            entries[counter] = new ChartEntry((float) userScoreModel.Score)
                            {
                                // Score detay
                                Label = userScoreModel.ScoreDate.Day.ToString() + '.' +
                                        userScoreModel.ScoreDate.Month.ToString(),
                                ValueLabel = userScoreModel.Score.ToString()
                            };

                            // Renk
                            if (userScoreModel.Score > topAverage)
                            {
                                // The entry's line colour, value label colour and text colour are
                                // all set to the same colour.
                                entries[counter].Color = _betterThanAverage;
                                entries[counter].ValueLabelColor = _betterThanAverage;
                                entries[counter].TextColor = _betterThanAverage;
                            }
                            else if (userScoreModel.Score < bottomAverage)
                            {
                                entries[counter].Color = _belowTheAverage;
                                entries[counter].ValueLabelColor = _belowTheAverage;
                                entries[counter].TextColor = _belowTheAverage;
                            }
                            else
                            {
                                entries[counter].Color = _average;
                                entries[counter].ValueLabelColor = _average;
                                entries[counter].TextColor = _average;
                            }

                            counter++;
                        }

                        // SKColors.Empty is fully transparent, so the view's own background shows
                        // through.
                        chartModel.Chart = new LineChart
                        {
                            Entries = entries,
                            LabelTextSize = 25,
                            BackgroundColor = SKColors.Empty
                        };
                        UserScoreChartModels.Add(chartModel);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, and only the charts added before it remain bound.
                Console.WriteLine(ex);
            }
        }

        // Net Chart

        public void SetNetCharts(List<UserNetChartModel> chartList)
        {
            try
            {
                // Unlike the score chart, no lesson is skipped for having no statistics.
                UserNetChartModels = new MvxObservableCollection<UserNetChartModel>();

                foreach (var model in chartList)
                {
                    var chartModel = new UserNetChartModel()
                    {
                        LessonName = model.LessonName
                    };

                    // The entries array is sized to the statistics count, and counter fills it in
                    // order.
                    var entries = new ChartEntry[model.UserLessonStatistics.Count];

                    int counter = 0;

                    // An empty UserLessonStatistics makes Average throw; that is caught below, and
                    // the charts for later lessons are not built.
                    double average = model.UserLessonStatistics.Select(x => x.NetCount).Average();
                    double max = model.UserLessonStatistics.Select(x => x.NetCount).Max();
                    double min = model.UserLessonStatistics.Select(x => x.NetCount).Min();
                    // Same midpoint thresholds as the score chart. Net counts 10, 20, 30 give top
                    // 25 and bottom 15, so 30 is better, 10 below, and 20 average.
                    double topAverage = (max + average) / 2;
                    double bottomAverage = (min + average) / 2;


                    foreach (var userLessonStatistic in model.UserLessonStatistics)
                    {
                        entries[counter] = new ChartEntry((float) userLessonStatistic.NetCount)
                        {
                            // Ders detay
                            Label = userLessonStatistic.ResultDate.Day.ToString() + '.' +
                                    userLessonStatistic.ResultDate.Month.ToString(),
                            ValueLabel = userLessonStatistic.NetCount.ToString(System.Globalization.CultureInfo
                                .InvariantCulture)
                        };

                        // Renk
                        if (userLessonStatistic.NetCount > topAverage)
                        {
                            entries[counter].Color = _betterThanAverage;
                            entries[counter].ValueLabelColor = _betterThanAverage;
                            entries[counter].TextColor = _betterThanAverage;
                        }
                        else if (userLessonStatistic.NetCount < bottomAverage)
                        {
                            entries[counter].Color = _belowTheAverage;
                            entries[counter].ValueLabelColor = _belowTheAverage;
                            entries[counter].TextColor = _belowTheAverage;
                        }
                        else
                        {
                            entries[counter].Color = _average;
                            entries[counter].ValueLabelColor = _average;
                            entries[counter].TextColor = _average;
                        }

                        counter++;
                    }

                    chartModel.Chart = new LineChart
                    {
                        Entries = entries,
                        LabelTextSize = 25,
                        BackgroundColor = SKColors.Empty,
                        MaxValue = (float) model.UserLessonStatistics.First().QuestionCount
                    };
                    UserNetChartModels.Add(chartModel);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the collection keeps the charts built up to that
                // point.
                Console.WriteLine(ex);
            }
        }
    }
}
