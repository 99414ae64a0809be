/*
 * Turns the chart data passed in at navigation into colored line charts, one per score type.
 * Prepare stores the list, then Initialize runs SetUserScoreChart under a loading dialog to
 * rebuild UserScoreChartModels. Each point is colored against bands derived from its own chart's
 * average, minimum and maximum. SetUserScoreChart writes its errors to the console and keeps the
 * charts already added, while Initialize closes the screen if its own step throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.UserResult;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public partial class ScoreChartsViewModel : BaseViewModel<List<LineChartModel>>
    {
        private SKColor _average;
        private SKColor _belowTheAverage;
        private SKColor _betterThanAverage;
        private MvxObservableCollection<UserScoreChartModel> _userScoreChartModels;
        private List<LineChartModel> scoreChartModels;


        public ScoreChartsViewModel(IMvxNavigationService navigationService)
        {
            // Parsed once here and reused for every entry: above the upper band, inside the bands,
            // and below the lower band.
            _betterThanAverage = SKColor.Parse("#3F6E1B");
            _average = SKColor.Parse("#F8C238");
            _belowTheAverage = SKColor.Parse("#F94113");
            _navigationService = navigationService;
        }
        
        public MvxObservableCollection<UserScoreChartModel> UserScoreChartModels
        {
            get => _userScoreChartModels;
            set
            {
                if (Equals(_userScoreChartModels, value)) return;
                SetProperty(ref _userScoreChartModels, value);
            }
        }
        
        public List<LineChartModel> ScoreChartModels
        {
            get => scoreChartModels;
            set
            {
                if (Equals(scoreChartModels, value)) return;
                scoreChartModels = value;
                RaisePropertyChanged(() => ScoreChartModels);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare with the navigation parameter before Initialize, so
        /// ScoreChartModels is set by the time the charts are built.
        /// </summary>
        public override void Prepare(List<LineChartModel> param)
        {
            ScoreChartModels = param;
        }

        public override async Task Initialize()
        {
            try
            {
                using (UserDialogs.Instance.Loading(
                    "Yükleniyor",
                    null,
                    null,
                    true,
                    null))
                {
                    // Runs synchronously, so the loading dialog stays up until every chart is
                    // built and closes when the using block disposes it.
                    SetUserScoreChart();
                }
            }
            catch (Exception exception)
            {
                await _navigationService.Close(this);
                Logs.Log(exception);
            }
        }
        
        public ICommand CloseCommand => new Command(async () =>
        {
            await _navigationService.Close(this);
        });

        public void SetUserScoreChart()
        {
            try
            {
                // A fresh collection replaces any earlier one, so running this again does not
                // duplicate charts.
                UserScoreChartModels = new MvxObservableCollection<UserScoreChartModel>();
                foreach (var chart in ScoreChartModels)
                {
                    if (chart.Names == null || !chart.Names.Any())
                        continue;

                    var data = new UserScoreChartModel
                    {
                        ScoreTypeName = chart.Header,
                    };

                    var entries = new ChartEntry[chart.Names.Count];

                    // Average, Max and Min throw on an empty Values list, and the catch below then
                    // ends the loop, so later charts are not built.
                    double average = chart.Values.Average();
                    double characterMaximum = chart.Values.Max();
                    double charactersMinimum = chart.Values.Min();
                    // Bands sit halfway between the average and each extreme. For values 40, 60
                    // and 80, the average is 60, the upper pole 70 and the lower pole 50. So 80
                    // gets the above color, 40 the below color and 60 the middle one.
                    double characterMaximumPole = (characterMaximum + average) / 2;
                    double charactersMinimumPole = (charactersMinimum + average) / 2;

                    // Values is indexed by the Names count, so it needs at least as many items as
                    // Names. Otherwise the index throws and no further charts are built.
                    for (var i = 0; i < chart.Names.Count; i++)
                    {
                        var value = (float) chart.Values[i];
                        var label = chart.Names[i];
                        // Invariant culture keeps a dot as the decimal separator whatever the
                        // device culture.
                        entries[i] = new ChartEntry(value)
                        {
                            Label = label, ValueLabel = value.ToString(CultureInfo.InvariantCulture),
                        };
                        
                        if (value > characterMaximumPole)
                        {
                            entries[i].Color = _betterThanAverage;
                            entries[i].ValueLabelColor = _betterThanAverage;
                            entries[i].TextColor = _betterThanAverage;
                        }
                        else if (value < charactersMinimumPole)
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
                    
                    data.Chart = new LineChart
                    {
                        Entries = entries,
                        LabelTextSize = 25,
                        BackgroundColor = SKColor.Empty,
                    };
                    
                    UserScoreChartModels.Add(data);
                }
            }
            catch (Exception e)
            {
                // A failure leaves the charts built so far and shows the user no message.
                Console.WriteLine(e);
            }
        }
    }
}
