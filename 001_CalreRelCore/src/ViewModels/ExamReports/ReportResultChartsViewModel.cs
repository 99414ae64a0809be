/*
 * Turns a list of per-test exam results into one bar chart per test for display. Prepare stores
 * the incoming list in Param, and Initialize then builds ResultCharts from it through SetCharts
 * inside a loading dialog, so Prepare must run first. Each chart has four bars, for the correct,
 * wrong, unanswered and net counts, each coloured from AppColors. If building fails, the view
 * model closes itself and logs the exception.
 */
using Acr.UserDialogs;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.ExamReport;
using DLToolkit.Forms.Controls;
using Microcharts;
using MvvmCross.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public partial class ReportResultChartsViewModel : BaseViewModel<List<UserExamTestResult>>
    {
        /// <summary>
        /// Holds the results handed over in Prepare, and SetCharts reads it on each call.
        /// </summary>
        private List<UserExamTestResult> _param;
        private FlowObservableCollection<TryingExamResultModel> _resultCharts;


        public ReportResultChartsViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Lists compare by reference here, so setting the same list raises no notification, but a
        /// different list with equal contents does.
        /// </summary>
        public List<UserExamTestResult> Param
        {
            get => _param;
            set
            {
                if (Equals(_param, value))
                    return;

                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        /// <summary>
        /// SetCharts replaces this with a fresh collection on every call, holding one item per test
        /// result in Param's order.
        /// </summary>
        public FlowObservableCollection<TryingExamResultModel> ResultCharts
        {
            get => _resultCharts;
            set
            {
                if (Equals(_resultCharts, value))
                    return;

                SetProperty(ref _resultCharts, value);
            }
        }

        #region override funciton

        public override void Prepare(List<UserExamTestResult> param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            try
            {
                // The using block disposes the dialog when it exits, including when SetCharts
                // throws, and this happens before the catch block runs.
                using (UserDialogs.Instance.Loading("Yükleniyor"))
                {
                    SetCharts();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a null Param reaching the foreach, closes this view first
                // and only then logs the exception.
                await _navigationService.Close(this);
                Logs.Log(e);
            }
        }

        #endregion override funciton

        #region command

        /// <summary>
        /// The expression body builds a new Command each time the property is read.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => { await _navigationService.Close(this); });

        #endregion command

        #region functions

        void SetCharts()
        {
            ResultCharts = new FlowObservableCollection<TryingExamResultModel>();
            foreach (var item in Param)
            {
                var entries = new List<ChartEntry>();
                // The net bar's height is NetCount cast to int, which drops the fraction toward
                // zero, while its label keeps the exact value in invariant culture. For example,
                // 12.75 draws a bar of 12 labelled "12.75", and -2.5 draws -2.
                entries.AddRange(new List<ChartEntry>
                {
                    new ChartEntry(item.CorrectAnswerCount)
                    {
                        Label = T("examresultpage_label_correctanswercount"),
                        ValueLabel = item.CorrectAnswerCount.ToString(),
                        ValueLabelColor = AppColors.TrueQuestionColor.ToSKColor(),
                        Color = AppColors.TrueQuestionColor.ToSKColor()
                    },
                    new ChartEntry(item.WrongAnswerCount)
                    {
                        Label = T("examresultpage_label_wronganswercount"),
                        ValueLabel = item.WrongAnswerCount.ToString(),
                        ValueLabelColor = AppColors.WrongQuestionColor.ToSKColor(),
                        Color = AppColors.WrongQuestionColor.ToSKColor()
                    },
                    new ChartEntry(item.NullAnswerCount)
                    {
                        Label = T("examresultpage_label_nullanswercount"),
                        ValueLabel = item.NullAnswerCount.ToString(),
                        ValueLabelColor = AppColors.NullQuestionColor.ToSKColor(),
                        Color = AppColors.NullQuestionColor.ToSKColor()
                    },
                    new ChartEntry((int) item.NetCount)
                    {
                        Label = T("examresultpage_label_netcount"),
                        ValueLabel = item.NetCount.ToString(CultureInfo.InvariantCulture),
                        ValueLabelColor = AppColors.NetQuestionColor.ToSKColor(),
                        Color = AppColors.NetQuestionColor.ToSKColor()
                    }
                });

                // MaxValue fixes the scale to the test's user-answer count rather than to the
                // tallest bar. With 40 answers and 30 correct, the correct bar fills three
                // quarters of the height.
                ResultCharts.Add(new TryingExamResultModel
                {
                    Name = item.TestName,
                    Chart = new BarChart
                    {
                        Entries = entries, LabelTextSize = 30, BackgroundColor = SKColor.Empty,
                        MaxValue = item.UserAnswers.Count
                    }
                });
            }
        }

        #endregion functions
    }
}
