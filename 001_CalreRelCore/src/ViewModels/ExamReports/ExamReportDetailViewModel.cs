/*
 * Shows one general exam report received through navigation and sends the user from it to a result
 * screen or one of two chart screens. Prepare stores the report in a bindable property, which
 * raises change notification for the view. The two chart commands read their chart lists and
 * category id from that stored report. The result command builds its parameter only from the
 * tapped row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.ExamReport.Params;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public partial class ExamReportDetailViewModel : BaseViewModel<GeneralExamReportModel>
    {
        private GeneralExamReportModel _generalExamReportModel;


        public ExamReportDetailViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        public GeneralExamReportModel GeneralExamReportModel
        {
            get { return _generalExamReportModel; }
            set
            {
                // Returns early when the new value equals the current one, so SetProperty is not
                // called for the same report.
                if (Equals(_generalExamReportModel, value))
                {
                    return;
                }

                SetProperty(ref _generalExamReportModel, value);
            }
        }

        public override void Prepare(GeneralExamReportModel param)
        {
            GeneralExamReportModel = param;
        }


        /// <summary>
        /// Each read of this property creates a new Command. A tapped row whose TryingExamId is
        /// null is sent with ExamId 0, while ResultId and IsExternal are copied unchanged.
        /// </summary>
        public ICommand ExamSelectedCommand => new Command<UserResultModel>(
            async (model) =>
            {
                var param = new ReportResultParam
                {
                    ResultId = model.ResultId,
                    ExamId = model.TryingExamId ?? 0,
                    IsExternal = model.IsExternal
                };

                await _navigationService.Navigate<ReportResultViewModel, ReportResultParam>(param);
            }   
        );
        public ICommand ToScoreChartsCommand => new Command(
            async () => {
                // The using block keeps the loading dialog up until navigation to the score charts
                // completes, and closes it even if navigation throws.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Yükleniyor"))
                {

                    await _navigationService.Navigate<ScoreChartsViewModel, List<LineChartModel>>(GeneralExamReportModel.StudentScoreStatsChartModels);
                }
            }
        );
        

        public ICommand ToLessonChartsCommand => new Command(
            async () => {
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Yükleniyor"))
                {

                    // The lesson chart screen receives the exam category id together with the
                    // lesson chart lines, so both are wrapped in one parameter object.
                    var param = new LessonChartsParam
                    {
                        LineCharts = GeneralExamReportModel.StudentLessonStatsChartModels,
                        ExamCategoryId = GeneralExamReportModel.TryingExamCategoryId
                    };


                    await _navigationService.Navigate<LessonChartsViewModel, LessonChartsParam>(param);
                }
            }
        );
    }
}
