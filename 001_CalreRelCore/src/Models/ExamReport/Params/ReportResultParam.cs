/*
 * Identifies a result and its exam by id, plus an external-exam flag.
 */
namespace CalreRel.Core.Models.ExamReport.Params
{
    public class ReportResultParam
    {
        public int ResultId { get; set; }
        public int ExamId { get; set; }
        public bool IsExternal { get; set; }
    }
}
