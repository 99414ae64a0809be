/*
 * Wraps a single exam id, with no other filter.
 */
namespace CalreRel.Core.Models.BatchScan.Params
{
    public class BatchScanClassRoomsParam
    {
        public int ExamId { get; set; }
    }
}
