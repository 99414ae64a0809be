using CalreRel.Core.Models.MobilOptik.Params;
using CalreRel.Core.Models.OnlineExam;

namespace CalreRel.Core.Models.BatchScan.Params
{
    /// <summary>The exam read from a scanned sheet and the student it is being saved for.</summary>
    public class BatchScanControlParam
    {
        public OnlineExamModel Exam { get; set; }
        public BatchOptikParam BatchOptikParam { get; set; }
    }
}
