namespace CalreRel.Core.Models.MobilOptik.Params
{
    /// <summary>
    /// Whose sheet is being scanned and for which exam; a sheet of another exam is refused.
    /// StudentName is shown on the review screen.
    /// </summary>
    public class BatchOptikParam
    {
        public int ExamId { get; set; }
        public int ClassRoomId { get; set; }
        public int StudentId { get; set; }
        public string StudentName { get; set; }
    }
}
