using System;
using System.Collections.Generic;

namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>
    /// A result as the report pages show it. Until ExamResultVisible, the answer key and ranks are
    /// hidden and ExamResultVisibleDate says when they open.
    /// </summary>
    public class UserResultModel
    {
        public int ResultId { get; set; }
        public int? TryingExamId { get; set; }
        public string ExamName { get; set; }
        public bool IsExternal { get; set; }
        public string DurationText { get; set; }
        public bool ExamResultVisible { get; set; }
        public DateTime? ExamResultVisibleDate { get; set; }
        public bool IsSolutionAccessible { get; set; }
        public List<UserExamScoreModel> UserScores { get; set; } = new List<UserExamScoreModel>();
        public List<UserExamTestResult> LessonModels { get; set; } = new List<UserExamTestResult>();
    }
}
