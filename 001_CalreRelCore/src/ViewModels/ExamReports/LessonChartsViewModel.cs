/*
 * Builds one line chart per lesson from the navigation parameter and lets the user open a detailed
 * report for any lesson shown. MvvmCross calls Prepare first to store the parameter, then
 * Initialize, which runs SetNetCharts under a loading dialog. SetNetCharts reads
 * LessonChartsParam.LineCharts and fills UserNetChartModels. Each chart model keeps the chart's
 * EntityId as its LessonId, so LessonSelectedCommand can pass it, with the exam category, to
 * LessonReportViewModel.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.ExamReport.Params;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Pages.ExamReports;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SkiaSharp;
using Xamarin.Forms;
using Acr.UserDialogs;
using Microcharts;
using static CalreRel.Core.Logs;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public class LessonChartsViewModel : BaseViewModel<LessonChartsParam>
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Per-point colours chosen in SetNetCharts by comparing a value with thresholds set
        /// between the average and the extremes. One colour is used for the point, its value label
        /// and its text together.
        /// </summary>
        private readonly SKColor _betterThanAverage;
        private readonly SKColor _average;
        private readonly SKColor _belowTheAverage;
        private LessonChartsParam _lesonChartsParam;
        private MvxObservableCollection<UserNetChartModel> _userNetChartModel;

        public LessonChartsViewModel(IMvxNavigationService navigationService)
        {
            _betterThanAverage = SKColor.Parse("#3F6E1B");
            _average = SKColor.Parse("#F8C238");
            _belowTheAverage = SKColor.Parse("#F94113");
              
            _navigationService = navigationService;
        }
         
        #region Properties
         
        /// <summary>
        /// Set by Prepare. SetNetCharts reads LineCharts from it and LessonSelectedCommand reads
        /// ExamCategoryId from it, so it must be set before Initialize runs.
        /// </summary>
        public LessonChartsParam LessonChartsParam
        {
            get => _lesonChartsParam;
            set
            {
                if (Equals(_lesonChartsParam, value))
                    return;

                _lesonChartsParam = value;
                RaisePropertyChanged(() => LessonChartsParam);
            }
        }
      
        #endregion Properties

        #region Overridden methods
       
        public override void Prepare(LessonChartsParam param)
        {
            LessonChartsParam = param;
        }
         
        /// <summary>
        /// The using block disposes the loading dialog before the catch runs. On an exception the
        /// view is closed first and the exception is logged afterwards.
        /// </summary>
        public override async System.Threading.Tasks.Task Initialize()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Yükleniyor"))
                {
                    SetNetCharts();
                }
            }
            catch (Exception e)
            {
                await _navigationService.Close(this);
                Log(e);
            }
        }

        #endregion Overridden methods

        #region Commands
         
        /// <summary>
        /// Each read of this property builds a new Command that closes this view through the
        /// navigation service.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
        {
            await _navigationService.Close(this);
        });
         
        /// <summary>
        /// Expects a model produced by SetNetCharts, whose LessonId came from the chart's EntityId;
        /// a null model throws when LessonId is read.
        /// </summary>
        public ICommand LessonSelectedCommand => new Command<UserNetChartModel>(async model =>
        {
            var reportParam = new LessonReportParam()
            {
                ExamCategoryId = LessonChartsParam.ExamCategoryId,
                LessonId = model.LessonId
            };
            await _navigationService.Navigate<LessonReportViewModel, LessonReportParam>(reportParam);
        });

        #endregion Commands

        #region Methods

        /// <summary>
        /// The Equals check skips SetProperty when the same instance is assigned again.
        /// SetNetCharts assigns a fresh collection on each run, so bindings get one property change
        /// and then one collection change per Add.
        /// </summary>
        public MvxObservableCollection<UserNetChartModel> UserNetChartModels
        {
            get => _userNetChartModel;
            set
            {
                if (Equals(UserNetChartModels, value))
                    return;
                SetProperty(ref _userNetChartModel, value);
            }
        }
         
        private async void Close()
        {
            await _navigationService.Close(this);
        }
         
        private async void LessonSelected(UserNetChartModel model)
        {
            var reportParam = new LessonReportParam()
            {
                ExamCategoryId = LessonChartsParam.ExamCategoryId,
                LessonId = model.LessonId
            };
            await _navigationService.Navigate<LessonReportViewModel, LessonReportParam>(reportParam);
        }
         
        /// <summary>
        /// Rebuilds the chart list from scratch on every call. An exception is written to the
        /// console and ends the loop: charts already added stay, later ones are skipped, and
        /// Initialize never sees the error.
        /// </summary>
        public void SetNetCharts()
        {
            try
            {
                UserNetChartModels = new MvxObservableCollection<UserNetChartModel>();

                foreach (var chart in LessonChartsParam.LineCharts)
                {
                    //Only display reports that have at least 1 exam
                    if (chart.Names == null || !chart.Names.Any()) continue;

                    var chartModel = new UserNetChartModel()
                    {
                        LessonName = chart.Header,
                        LessonId = chart.EntityId
                    };

                    //Create the entries for the chart
                    var entries = new ChartEntry[chart.Names.Count];

                    // These need at least one value. If Names is non-empty but Values is empty,
                    // Average throws and the catch ends the build. Values is read at the same
                    // indexes as Names, so it must be at least as long.
                    var average = chart.Values.Average();
                    var max = chart.Values.Max();
                    var min = chart.Values.Min();

                    //betterThanAverage  max                       
                    var betterThanAverage = (max + average) / 2;

                    //belowTheAverage  min     
                    var belowTheAverage = (min + average) / 2;

                    for (var i = 0; i < chart.Names.Count; i++)
                    {
                        // The value is cast to float for the chart entry. Its label is formatted
                        // with the invariant culture, so decimals always use a dot whatever the
                        // device culture.
                        var val = (float)chart.Values[i];
                        var label = chart.Names[i];

                        entries[i] = new ChartEntry(val)
                        {
                            Label = label,
                            ValueLabel = val.ToString(CultureInfo.InvariantCulture)
                        };
                        // Thresholds sit halfway between the average and each extreme. For values
                        // 40, 60 and 80 the average is 60, so betterThanAverage is 70 and
                        // belowTheAverage is 50: 80 gets the first colour, 40 the third and 60 the
                        // middle one. Both comparisons are strict, so a value equal to a
                        // threshold, or every value when all are equal, gets the middle colour.
                        if (val > betterThanAverage)
                        {
                            entries[i].Color = _betterThanAverage;
                            entries[i].ValueLabelColor = _betterThanAverage;
                            entries[i].TextColor = _betterThanAverage;
                        }
                        else if (val < belowTheAverage)
                        {
                            entries[i].Color = _belowTheAverage;
                            entries[i].ValueLabelColor = _belowTheAverage;
                            entries[i].TextColor = _belowTheAverage;
                        }
                        else
                        {
                            entries[i].Color = _average;
                            entries[i].ValueLabelColor = _average;
                            entries[i].TextColor = _average;
                        }
                    }

                    // The entries array has one slot per name, and the loop above fills every slot
                    // before the chart is built.
                    chartModel.Chart = new LineChart()
                    {
                        Entries = entries,
                        LabelTextSize = 25,
                        BackgroundColor = SKColor.Empty
                    };


                    UserNetChartModels.Add(chartModel);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        #endregion Methods
    }
}
