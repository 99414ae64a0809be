/*
 * Ties an exam result id to its exam and student, by id and name.
 */
namespace CalreRel.Core.Models.BatchScan.Params
{
    public class BatchScanExamResultParam
    {
        public int ExamResultId { get; set; }
        public int ExamId { get; set; }
        public int StudentId { get; set; }
        public string StudentName { get; set; }
    }
}
