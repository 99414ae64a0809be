/*
 * Builds one bar chart per exam lesson for a results screen. Prepare stores the lesson result list
 * passed in by navigation, and MvvmCross calls it before Initialize. Initialize then runs
 * SetCharts under a loading dialog, which turns each lesson into a TryingExamResultModel holding
 * its name and a four-bar chart. If building fails, the page closes itself and logs the exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models;
using DLToolkit.Forms.Controls;
using Microcharts;
using MvvmCross.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    public partial class ExamResultChartsViewModel : BaseViewModel<List<PreviewExamResultLessonModel>>
    {
        /// <summary>
        /// Lesson results from navigation; SetCharts iterates this list, so it must be set before
        /// Initialize runs.
        /// </summary>
        private List<PreviewExamResultLessonModel> _param;
        /// <summary>
        /// Bound list of per-lesson charts, replaced with a new instance on every SetCharts call.
        /// </summary>
        private FlowObservableCollection<TryingExamResultModel> _resultCharts;


        public ExamResultChartsViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public List<PreviewExamResultLessonModel> Param
        {
            get => _param;
            set
            {
                if (Equals(_param, value)) return;
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }


        public FlowObservableCollection<TryingExamResultModel> ResultCharts
        {
            get => _resultCharts;
            set
            {
                if (Equals(_resultCharts, value)) return;
                SetProperty(ref _resultCharts, value);
            }
        }


        public override void Prepare(List<PreviewExamResultLessonModel> param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            try
            {
                // The using block disposes the loading dialog on exit, including when SetCharts
                // throws, so it does not stay on screen after a failure.
                using (UserDialogs.Instance.Loading("Yükleniyor"))
                {
                    SetCharts();
                }
            }
            catch (Exception e)
            {
                // A null Param, or any exception while building, ends here and closes the page
                // instead of leaving it open.
                await _navigationService.Close(this);
                e.Log();
            }
        }

        void SetCharts()
        {
            // Assigning a fresh collection through the property notifies the view once, and each
            // Add below then updates it lesson by lesson.
            ResultCharts = new FlowObservableCollection<TryingExamResultModel>();

            foreach (var chart in Param)
            {
                List<ChartEntry> entries = new List<ChartEntry>();

                // Four bars in fixed order: correct, wrong, unanswered and net. For the net bar,
                // the int cast truncates the value toward zero for the height only, while the
                // label keeps the full value in invariant culture. For example, a net of 12.75
                // draws a bar of height 12 labelled 12.75.
                entries.AddRange(new List<ChartEntry>
                {
                    new ChartEntry((float) chart.CorrectAnswerCount)
                    {
                        // Bar labels come from the localized lookup T, and each bar and its value
                        // label share one colour.
                        Label = T("examresultpage_label_correctanswercount"),
                        ValueLabel = chart.CorrectAnswerCount.ToString(),
                        ValueLabelColor = AppColors.TrueQuestionColor.ToSKColor(),
                        Color = AppColors.TrueQuestionColor.ToSKColor()
                    },
                    new ChartEntry((float) chart.WrongAnswerCount)
                    {
                        Label = T("examresultpage_label_wronganswercount"),
                        ValueLabel = chart.WrongAnswerCount.ToString(),
                        ValueLabelColor = AppColors.WrongQuestionColor.ToSKColor(),
                        Color = AppColors.WrongQuestionColor.ToSKColor()
                    },
                    new ChartEntry((float) chart.NullAnswerCount)
                    {
                        Label = T("examresultpage_label_nullanswercount"),
                        ValueLabel = chart.NullAnswerCount.ToString(),
                        ValueLabelColor = AppColors.NullQuestionColor.ToSKColor(),
                        Color = AppColors.NullQuestionColor.ToSKColor()
                    },
                    new ChartEntry((float) (int) chart.NetCount)
                    {
                        Label = T("examresultpage_label_netcount"),
                        ValueLabel = chart.NetCount.ToString(CultureInfo.InvariantCulture),
                        ValueLabelColor = AppColors.NetQuestionColor.ToSKColor(),
                        Color = AppColors.NetQuestionColor.ToSKColor()
                    }
                });


                // MaxValue sets the scale to the lesson's answer count, so heights read as shares
                // of that lesson. With 20 answers and 15 correct, the correct bar fills three
                // quarters. SKColor.Empty leaves the background transparent.
                ResultCharts.Add(new TryingExamResultModel
                {
                    Name = chart.LessonName,
                    Chart = new BarChart()
                    {
                        Entries = entries,
                        LabelTextSize = 30,
                        BackgroundColor = SKColor.Empty,
                        MaxValue = chart.UserAnswers.Count,
                    }
                });
            }
        }

        public ICommand CloseCommand => new Command(CloseView);

        async void CloseView()
        {
            await _navigationService.Close(this);
        }
    }
}
