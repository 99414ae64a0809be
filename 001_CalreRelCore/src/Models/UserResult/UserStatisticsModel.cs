/*
 * Groups the data for statistics screens. Each chart model pairs a category and a Microcharts
 * Chart with either a lesson's statistics or a score type's history. UserStatisticsModel bundles
 * the exam results and both chart lists in MvvmCross observable collections.
 */
using System.Collections.Generic;
using Microcharts;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.UserResult
{
    public class UserNetChartModel
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string LessonName { get; set; }
        public int LessonId { get; set; }
        public List<UserLessonStatistic> UserLessonStatistics { get; set; }
        public Chart Chart { get; set; }
    }

    public class UserScoreChartModel
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string ScoreTypeName { get; set; }
        public int ScoreTypeId { get; set; }
        public List<UserScoreModel> UserScoreList { get; set; }
        public Chart Chart { get; set; }
    }

    public class UserScoreModel
    {
        public string ScoreTypeName { get; set; }
        public int ScoreTypeId { get; set; }
        public System.DateTime ScoreDate { get; set; }
        public double Score { get; set; }
        /// <summary>
        /// Always shows three decimals, so 350.5 becomes 350.500, using the current culture's
        /// decimal separator.
        /// </summary>
        public string FormattedScore => Score.ToString("0.000");
        public int TotalParticipants { get; set; }
        public int UserRank { get; set; }
        public int? TryingExamResultId { get; set; }
        /// <summary>
        /// A rank is shown only when both the participant count and the rank are positive, so the
        /// default zeros hide it.
        /// </summary>
        public bool ShowRank => TotalParticipants > 0 && UserRank > 0;
    }

    public class UserStatisticsModel
    {
        public MvxObservableCollection<UserExamResult> UserExamResults { get; set; }
        public MvxObservableCollection<UserScoreChartModel> UserScoreChartModels { get; set; }
        public MvxObservableCollection<UserNetChartModel> UserNetChartModels { get; set; }
    }
}
