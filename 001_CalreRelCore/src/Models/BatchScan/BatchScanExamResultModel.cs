using System.Collections.Generic;
using CalreRel.Core.Models.Common;

namespace CalreRel.Core.Models.BatchScan
{
    /// <summary>
    /// All scanned results of one exam (filtered by ExamResultFilterParam), with the exam's score
    /// types for the filter picker and the participant counts.
    /// </summary>
    public class BatchScanExamResultModel
    {
        public List<ExamResult> Results { get; set; } = new List<ExamResult>();
        public List<SelectListItem> ScoreTypes { get; set; } = new List<SelectListItem>();
        public int CommonParticipantCount { get; set; }
        public int SchoolParticipantCount { get; set; }
    }

    /// <summary>One student's result row: school rank, name, score type, score, overall rank.</summary>
    public class ExamResult
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string ScoreTypeName { get; set; }
        public double Score { get; set; }
        public int SchoolOrder { get; set; }
        public int CommonOrder { get; set; }
    }
}
