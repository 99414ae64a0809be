using System.Collections.Generic;

namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>The student's reports, one per exam category.</summary>
    public class StudentGeneralReportModel
    {
        public List<GeneralExamReportModel> GeneralExamReports { get; set; } = new List<GeneralExamReportModel>();
    }

    /// <summary>A student's score and lesson-net charts over the exams of one category.</summary>
    public class GeneralExamReportModel
    {
        public int TryingExamCategoryId { get; set; }
        public string TryingExamCategoryName { get; set; }
        public List<LineChartModel> StudentScoreStatsChartModels { get; set; } = new List<LineChartModel>();
        public List<LineChartModel> StudentLessonStatsChartModels { get; set; } = new List<LineChartModel>();
        /// <summary>The student's results in this category; ExamReportDetailViewModel.ExamSelectedCommand opens one.</summary>
        public List<UserResultModel> UserResults { get; set; } = new List<UserResultModel>();
    }
}
