/*
 * Pairs an exam id with the exam's name as text.
 */
namespace CalreRel.Core.Models.BatchScan.Params
{
    public class BatchScanResultsParam
    {
        public int ExamId { get; set; }
        public string ExamName { get; set; }
    }
}
