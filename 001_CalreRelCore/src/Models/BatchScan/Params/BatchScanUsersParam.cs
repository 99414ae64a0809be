namespace CalreRel.Core.Models.BatchScan.Params
{
    /// <summary>ClassRoomId 0 means the school's students who are in no class.</summary>
    public class BatchScanUsersParam
    {
        public int ExamId { get; set; }
        public int ClassRoomId { get; set; }
    }
}
