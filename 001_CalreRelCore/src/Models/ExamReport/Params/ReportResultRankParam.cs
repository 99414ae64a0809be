/*
 * Holds an exam's score rows with a visibility flag and message; UserExamScores starts null, not
 * empty.
 */
using System.Collections.Generic;

namespace CalreRel.Core.Models.ExamReport.Params
{
    public class ReportResultRankParam
    {
        public string ExamName { get; set; }
        public bool ResultIsVisible { get; set; }
        public string OrderVisibilityMessage { get; set; }
        public List<UserExamScoreModel> UserExamScores { get; set; }
    }
}
