/*
 * Loads a student's overall exam reports from the statistics service and lets the user open the
 * detail screen for one report category. Initialize wraps GetExamReports in a loading dialog, and
 * GetExamReports stores the fetched report in a bindable property for the view.
 * SelectCategoryCommand passes the chosen GeneralExamReportModel as is to
 * ExamReportDetailViewModel, whose Prepare receives it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public partial class ExamReportsViewModel : BaseViewModel
    {
        private IStatisticsService _statisticsService;
        private StudentGeneralReportModel _studentGeneralReportModel;


       
        public ExamReportsViewModel(IMvxNavigationService navigationService, IStatisticsService statisticsService)
        {
            _navigationService = navigationService;
            _statisticsService = statisticsService;
        }

        public StudentGeneralReportModel StudentGeneralReportModel
        {
            get { return _studentGeneralReportModel; }
            set
            {
                if (Equals(_studentGeneralReportModel, value))
                {
                    return;
                }

                SetProperty(ref _studentGeneralReportModel, value);
            }
        }

        /// <summary>
        /// MvvmCross calls this when it initializes the view model. The using block closes the
        /// loading dialog once the fetch finishes or throws.
        /// </summary>
        public override async Task Initialize()
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Yükleniyor"))
            {
                await GetExamReports();
            }
        }

        public ICommand SelectCategoryCommand => new Command<GeneralExamReportModel>(
            async (param) =>
            {
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Yükleniyor"))
                {
                    await _navigationService.Navigate<ExamReportDetailViewModel, GeneralExamReportModel>(param);
                }
            }
        );

        public async Task GetExamReports()
        {
            var reports = await _statisticsService.GetUserReports();

            // A null result from the service leaves the previously stored report in place rather
            // than clearing it.
            if (reports != null)
            {
                StudentGeneralReportModel = reports;
            }
        }
    }
}
