/*
 * Loads and shows one lesson's statistics for an exam category. Prepare stores the
 * LessonReportParam sent from the charts screen. Initialize uses its ExamCategoryId and LessonId
 * to fetch LessonStats from IStatisticsService, then turns GainReports into groups for a grouped
 * list. Each group's header is a report and its items are that report's Childs. Any failure while
 * loading closes the view and logs the error.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.ExamReport.Params;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers;
using Xamarin.Forms;
using static CalreRel.Core.Logs;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public class LessonReportViewModel : BaseViewModel<LessonReportParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IStatisticsService _statisticsService;
        private LessonStats _lessonStats;
        private ObservableCollection<Grouping<LessonGainStats, LessonGainStats>> _groupedLessonStats;
        private LessonReportParam _params;

        public LessonReportViewModel(IMvxNavigationService navigationService,
            IStatisticsService statisticsService)
        {
            _navigationService = navigationService;
            _statisticsService = statisticsService;
        }
         
        #region Properties

        /// <summary>
        /// Assigned in Initialize before GroupedLessonStats, so bindings to the overall stats
        /// update first.
        /// </summary>
        public LessonStats LessonStats
        {
            get => _lessonStats;
            set
            {
                if (Equals(_lessonStats, value))
                    return;
                SetProperty(ref _lessonStats, value);
            }
        }
         
        public ObservableCollection<Grouping<LessonGainStats, LessonGainStats>> GroupedLessonStats
        {
            get => _groupedLessonStats;
            set
            {
                if (Equals(_groupedLessonStats, value))
                    return;
                SetProperty(ref _groupedLessonStats, value);
            }
        }
        public LessonReportParam Params {
            get => _params;
            set {
                if (Equals(_params, value))
                    return;
                _params = value;
                RaisePropertyChanged(() => Params);
            }
        }

        #endregion Properties

        #region Overridden methods
         
        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so Params is already set when Initialize
        /// reads its ids.
        /// </summary>
        public override void Prepare(LessonReportParam param) => Params = param;

        public override async System.Threading.Tasks.Task Initialize()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Yükleniyor"))
                {
                    // The loading dialog stays up until both the service call and the grouping
                    // finish.
                    LessonStats = await _statisticsService.GetLessonReport(Params.ExamCategoryId, Params.LessonId);

                    // Groups each report by itself, so reports that compare equal under
                    // LessonGainStats equality share one group. The group's items come from the
                    // key's Childs, not from the grouped elements. A null LessonStats or a null
                    // GainReports throws here and sends control to the catch.
                    var grouped = LessonStats.GainReports
                        .GroupBy(lesson => lesson).Select(lessonGroup =>
                            new Grouping<LessonGainStats, LessonGainStats>(lessonGroup.Key, lessonGroup.Key.Childs));

                    GroupedLessonStats = new ObservableCollection<Grouping<LessonGainStats,LessonGainStats>>(grouped);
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
        /// Each read builds a new Command that closes this view through the navigation service.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
        {
            await _navigationService.Close(this);
        });

        private async void Close()
        {
            await _navigationService.Close(this);
        }
      
        #endregion Commands
    }
}
