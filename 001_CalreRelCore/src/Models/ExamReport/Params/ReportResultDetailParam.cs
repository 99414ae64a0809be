/*
 * Carries a result's questions as Grouping entries, each keyed by a UserExamTestResult with
 * QuestionStatsModel items; GroupedQuestions starts null.
 */
using System.Collections.ObjectModel;
using MvvmHelpers;

namespace CalreRel.Core.Models.ExamReport.Params
{
    public class ReportResultDetailParam
    {
        public string ExamName { get; set; }
        public bool IsExternalExam { get; set; }
        public bool IsSolutionAccessible { get; set; }
        public ObservableCollection<Grouping<UserExamTestResult, QuestionStatsModel>> GroupedQuestions { get; set; }
    }
}
