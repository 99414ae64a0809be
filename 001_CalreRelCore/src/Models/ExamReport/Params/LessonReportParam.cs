/*
 * Picks one lesson within one exam category by their ids.
 */
namespace CalreRel.Core.Models.ExamReport.Params
{
    public class LessonReportParam
    {
        public int ExamCategoryId { get; set; }
        public int LessonId { get; set; }
    }
}
