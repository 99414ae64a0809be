/*
 * Loads the user's exam statistics from the exam service and turns them into bindable data: a list
 * of past results, per-lesson bar charts of net counts and per-score-type line charts of scores,
 * each shown for one selected exam category. Initialize awaits GetUserScores, which stores the raw
 * chart lists in private fields and then builds two category lists. Selecting the first category
 * of each list runs its property setter, which filters the stored raw list and rebuilds the
 * displayed charts. Every chart entry is colored by comparing its value with two thresholds that
 * lie halfway between the average and the max or the min. Two commands open a result's detail page
 * or delete a result after confirmation.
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
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SkiaSharp;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.UserStatistics
{
    public class UserStatisticsViewModel : BaseViewModel
    {
        /// <summary>
        /// Entry colors used by both chart builders: above the upper threshold, below the lower
        /// threshold, and everything in between.
        /// </summary>
        private readonly SKColor _betterThanAverage = SKColor.Parse("#3F6E1B");
        private readonly SKColor _average = SKColor.Parse("#F8C238");
        private readonly SKColor _belowTheAverage = SKColor.Parse("#F94113");

        private readonly IMvxNavigationService _navigationService;
        private readonly ITryingExamService _tryingExamService;
        private readonly IWorkContext _workContext;

        /// <summary>
        /// Raw chart data exactly as returned by the service. Only GetUserScores assigns these, and
        /// the category selection setters filter them, so they must be filled before a category is
        /// selected.
        /// </summary>
        private MvxObservableCollection<UserNetChartModel> _userNetCharts;
        private MvxObservableCollection<UserScoreChartModel> _userScoreCharts;

        public UserStatisticsViewModel(IMvxNavigationService navigationService, ITryingExamService tryingExamService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
            _workContext = workContext;
        }

        /// <summary>
        /// Statistics are loaded before the view model is used; GetUserScores is public, so it can
        /// also be called again later to reload everything.
        /// </summary>
        public override async Task Initialize()
        {
            await GetUserScores();
        }

        /// <summary>
        /// The getter builds a new Command on every read. The bound parameter is the tapped
        /// UserExamResult, and its Guid is the navigation argument for ExamResultViewModel.
        /// </summary>
        public ICommand SelectUserScoreCommand
        {
            get
            {
                return new Command<UserExamResult>(async (param) =>
                {
                    // The loading indicator stays visible while Navigate is awaited and is
                    // dismissed when the using block disposes it.
                    using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true, null))
                    {
                        await _navigationService.Navigate<ExamResultViewModel, Guid>(param.Guid);
                    }

                });
            }
        }

        /// <summary>
        /// Flow: confirm, then delete by Guid through the service, then show the service's
        /// Description whether the delete succeeded or failed. This view model's collections are
        /// not changed here; a success only sends NewItemAddedMessage on the "itemadded" channel
        /// for subscribers.
        /// </summary>
        public ICommand DeleteUserScoreCommand
        {
            get
            {
                return new Command<UserExamResult>(async (param) =>
                {
                    // If the user declines, the handler returns before the service is called and
                    // no alert is shown.
                    if (!await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig() { Message = "Bu kaydı silmek istediğine emin misin?", OkText = T("common_yes"), CancelText = T("common_no") })) return;
                    var result = await _tryingExamService.DeleteScore(param.Guid);
                    if (result.IsSuccess)
                    {
                        MessagingCenter.Send(new NewItemAddedMessage(this, false, true), "itemadded");
                    }
                    await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                });
            }
        }

        private MvxObservableCollection<UserNetChartModel> _userNetChartModel;
        public MvxObservableCollection<UserNetChartModel> UserNetChartModels
        {
            get { return _userNetChartModel; }
            set
            {
                // Assigning an equal value returns early, so no change notification is raised.
                if (object.Equals(UserNetChartModels, value)) return;
                _userNetChartModel = value;
                RaisePropertyChanged(() => UserNetChartModels);
                RaisePropertyChanged(nameof(UserNetChartModels));
            }
        }

        private MvxObservableCollection<ExamCategoryModel> _userNetExamCategories;
        public MvxObservableCollection<ExamCategoryModel> UserNetExamCategories
        {
            get { return _userNetExamCategories; }
            set
            {
                if (object.Equals(UserNetExamCategories, value)) return;
                _userNetExamCategories = value;
                RaisePropertyChanged(() => UserNetExamCategories);
                RaisePropertyChanged(nameof(UserNetExamCategories));
            }
        }

        /// <summary>
        /// Changing the selection rebuilds UserNetChartModels from only those raw net charts whose
        /// CategoryId matches. The value must not be null, because its CategoryId is read without a
        /// check.
        /// </summary>
        private ExamCategoryModel _selectedNetExamCategory;
        public ExamCategoryModel SelectedNetExamCategory
        {
            get { return _selectedNetExamCategory; }
            set
            {
                if (object.Equals(_selectedNetExamCategory, value)) return;
                _selectedNetExamCategory = value;
                RaisePropertyChanged(() => SelectedNetExamCategory);
                SetNetCharts(_userNetCharts.Where(x => x.CategoryId == _selectedNetExamCategory.CategoryId).ToList());
                RaisePropertyChanged(() => SelectedNetExamCategory);
            }
        }

        /// <summary>
        /// Rebuilds the net category list from _userNetCharts and selects the first category, which
        /// in turn builds the charts through the SelectedNetExamCategory setter. If there are no
        /// raw charts, the category list ends up empty and UserNetChartModels keeps its previous
        /// value. Exceptions are written to the console and not rethrown.
        /// </summary>
        private void GetUserNetCharts()
        {
            try
            {
                UserNetExamCategories = new MvxObservableCollection<ExamCategoryModel>();
                if (_userNetCharts.Count > 0)
                {
                    // Keeps the first entry per CategoryId in the original order. For example, raw
                    // charts in categories 3, 5, 3 give the list [3, 5].
                    var examCats = _userNetCharts.ToList().Select(x => new ExamCategoryModel { CategoryId = x.CategoryId, CategoryName = x.CategoryName }).ToList().GroupBy(x => x.CategoryId).Select(x => x.FirstOrDefault()).ToList();
                    bool selected = true;
                    foreach (var reportExamCategory in examCats)
                    {
                        UserNetExamCategories.Add(reportExamCategory);
                        if (selected)
                        {
                            // The setter runs here, so the charts for the first category are built
                            // during this loop; the later categories are only added to the list.
                            SelectedNetExamCategory = reportExamCategory;
                        }
                        selected = false;
                    }
                }
            }
            catch (Exception ex)
            { Console.WriteLine(ex); }
        }


        private MvxObservableCollection<UserScoreChartModel> _userScoreChartModels;
        public MvxObservableCollection<UserScoreChartModel> UserScoreChartModels
        {
            get { return _userScoreChartModels; }
            set
            {
                if (object.Equals(UserScoreChartModels, value)) return;
                _userScoreChartModels = value;
                RaisePropertyChanged(() => UserScoreChartModels);
                RaisePropertyChanged(nameof(UserScoreChartModels));
            }
        }

        private MvxObservableCollection<ExamCategoryModel> _scoreExamCategories;
        public MvxObservableCollection<ExamCategoryModel> ScoreExamCategories
        {
            get { return _scoreExamCategories; }
            set
            {
                if (object.Equals(ScoreExamCategories, value)) return;
                _scoreExamCategories = value;
                RaisePropertyChanged(() => ScoreExamCategories);
                RaisePropertyChanged(nameof(ScoreExamCategories));
            }
        }

        /// <summary>
        /// Same behavior as SelectedNetExamCategory, but it filters _userScoreCharts and rebuilds
        /// the line charts through SetUserScoreChart.
        /// </summary>
        private ExamCategoryModel _selectedScoreExamCategory;
        public ExamCategoryModel SelectedScoreExamCategory
        {
            get { return _selectedScoreExamCategory; }
            set
            {
                if (object.Equals(_selectedScoreExamCategory, value)) return;
                _selectedScoreExamCategory = value;
                RaisePropertyChanged(() => SelectedScoreExamCategory);
                SetUserScoreChart(_userScoreCharts.Where(x => x.CategoryId == _selectedScoreExamCategory.CategoryId).ToList());
                RaisePropertyChanged(() => SelectedScoreExamCategory);
            }
        }

        /// <summary>
        /// Mirrors GetUserNetCharts for score charts: it builds distinct categories and selects the
        /// first one, whose setter builds UserScoreChartModels.
        /// </summary>
        private void GetUserScoreCharts()
        {
            try
            {
                ScoreExamCategories = new MvxObservableCollection<ExamCategoryModel>();
                if (_userScoreCharts.Count > 0)
                {
                    var examCats = _userScoreCharts.ToList().Select(x => new ExamCategoryModel { CategoryId = x.CategoryId, CategoryName = x.CategoryName }).ToList().GroupBy(x => x.CategoryId).Select(x => x.FirstOrDefault()).ToList();
                    bool selected = true;
                    foreach (var reportExamCategory in examCats)
                    {
                        ScoreExamCategories.Add(reportExamCategory);
                        if (selected)
                        {
                            SelectedScoreExamCategory = reportExamCategory;
                        }
                        selected = false;
                    }
                }
            }
            catch (Exception ex)
            { Console.WriteLine(ex); }
        }



        private MvxObservableCollection<UserExamResult> _userExamResults;
        public MvxObservableCollection<UserExamResult> UserExamResults
        {
            get { return _userExamResults; }
            set
            {
                if (object.Equals(UserExamResults, value)) return;
                _userExamResults = value;
                RaisePropertyChanged(() => UserExamResults);
                RaisePropertyChanged(nameof(UserExamResults));
            }
        }

        /// <summary>
        /// A null result from the service leaves all state unchanged.
        /// </summary>
        public async Task GetUserScores()
        {
            var statisticsModel = await _tryingExamService.GetUserStatistics();
            if (statisticsModel != null)
            {
                this.UserExamResults = statisticsModel.UserExamResults;
                // The raw fields must be assigned before the two builders below run, because the
                // selection setters they trigger filter these fields.
                _userNetCharts = statisticsModel.UserNetChartModels;
                _userScoreCharts = statisticsModel.UserScoreChartModels;
                GetUserNetCharts();
                GetUserScoreCharts();
            }
        }



        /// <summary>
        /// Replaces UserScoreChartModels with one line chart per score type. Items with an empty
        /// UserScoreList are skipped, so Average, Max and Min are only computed over at least one
        /// score.
        /// </summary>
        public void SetUserScoreChart(List<UserScoreChartModel> scoreList)
         {
             try
             {
                 UserScoreChartModels = new MvxObservableCollection<UserScoreChartModel>();
                foreach (var scoreItem in scoreList)
                 {
                    if (scoreItem.UserScoreList.Count > 0)
                     {
                        var chartModel = new UserScoreChartModel();
                        chartModel.ScoreTypeName = scoreItem.ScoreTypeName;
                         Microcharts.Entry[] _entries = new Microcharts.Entry[scoreItem.UserScoreList.Count];
                         int count = 0;

                         var avarage = scoreItem.UserScoreList.Select(x => x.Score).Average();
                         var max = scoreItem.UserScoreList.Select(x => x.Score).Max();
                         var min = scoreItem.UserScoreList.Select(x => x.Score).Min();


                         // Thresholds split the values into three bands. For scores 40, 60 and 80:
                         // average 60, upper (80+60)/2 = 70, lower (40+60)/2 = 50. So 80 gets
                         // _betterThanAverage, 40 gets _belowTheAverage and 60 gets _average.
                         var upperAvarage = ((max + avarage) / 2);
                         var belowAvarage = ((min + avarage) / 2);
                         foreach (var chartItem in scoreItem.UserScoreList)
                         {
                             // The label is day and month joined by a dot, without zero padding: 5
                             // March gives "5.3". The value label is the raw score.
                             _entries[count] = new Microcharts.Entry((float)chartItem.Score) { Label = chartItem.ScoreDate.Day.ToString() + "." + chartItem.ScoreDate.Month.ToString(), ValueLabel = chartItem.Score.ToString() };
                             // Values exactly on a threshold fall into the middle band, because
                             // both comparisons are strict.
                             if (chartItem.Score > upperAvarage)
                             {
                                 _entries[count].Color = _betterThanAverage;
                             }
                             else if (chartItem.Score < belowAvarage)
                             {
                                 _entries[count].Color = _belowTheAverage;
                             }
                             else
                             {
                                 _entries[count].Color = _average;
                             }
                             count++;
                         }

                        // SKColor.Empty gives the chart a transparent background, so the view
                        // behind it shows through.
                        chartModel.Chart = new Microcharts.LineChart() { Entries = _entries, LabelTextSize = 25, BackgroundColor = SkiaSharp.SKColor.Empty };
                        UserScoreChartModels.Add(chartModel);
                    }
                 }

             }
             catch (Exception ex)
             { Console.WriteLine(ex); }


         }

        /// <summary>
        /// Replaces UserNetChartModels with one bar chart per lesson, using each lesson's net
        /// counts over time. It uses the same three-band coloring as SetUserScoreChart. Any
        /// exception is logged to the console and ends the loop, so lessons after the failing one
        /// are not added.
        /// </summary>
        public void SetNetCharts(List<UserNetChartModel> chartList)
         {
             try
             {
                 UserNetChartModels = new MvxObservableCollection<UserNetChartModel>();
                 foreach (var chart in chartList)
                 {
                     var charModel = new UserNetChartModel();
                     charModel.LessonName = chart.LessonName;
                     Microcharts.Entry[] _entries = new Microcharts.Entry[chart.UserLessonStatistics.Count];
                     int count = 0;

                     var avarage = chart.UserLessonStatistics.Select(x => x.NetCount).Average();
                     var max = chart.UserLessonStatistics.Select(x => x.NetCount).Max();
                     var min = chart.UserLessonStatistics.Select(x => x.NetCount).Min();


                     // Same banding as for scores. For example, nets 2, 6 and 10 give average 6,
                     // upper 8 and lower 4, so only 10 is above and only 2 is below.
                     var upperAvarage = ((max + avarage) / 2);
                     var belowAvarage = ((min + avarage) / 2);
                     foreach (var chartItem in chart.UserLessonStatistics)
                     {
                         // Labels use the ResultDate day and month, for example "12.11", and the
                         // value label is the net count.
                         _entries[count] = new Microcharts.Entry((float)chartItem.NetCount) { Label = chartItem.ResultDate.Day.ToString() + "." + chartItem.ResultDate.Month.ToString(), ValueLabel = chartItem.NetCount.ToString() };
                         if (chartItem.NetCount > upperAvarage)
                         {
                             _entries[count].Color = _betterThanAverage;
                         }
                         else if (chartItem.NetCount < belowAvarage)
                         {
                             _entries[count].Color = _belowTheAverage;
                         }
                         else
                         {
                             _entries[count].Color = _average;
                         }
                         count++;
                     }


                     charModel.Chart = new Microcharts.BarChart() { Entries = _entries, LabelTextSize = 25, BackgroundColor = SkiaSharp.SKColor.Empty };
                     // The bar scale's maximum comes from the first statistic's QuestionCount, not
                     // from the largest net. Bars are therefore drawn relative to that question
                     // count, and First() requires at least one statistic.
                     charModel.Chart.MaxValue = chart.UserLessonStatistics.First().QuestionCount;
                     UserNetChartModels.Add(charModel);
                 }

             }
             catch (Exception ex)
             { Console.WriteLine(ex); }


         }
    }
}
