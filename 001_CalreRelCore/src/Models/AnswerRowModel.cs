namespace CalreRel.Core.Models
{
    /// <summary>
    /// One pixel row of an answer bubble: its black count and the first (StartX) and last (EndX)
    /// black pixel.
    /// </summary>
    public class AnswerRowModel
    {
        public int Y { get; set; }
        public int StartX { get; set; }
        public int EndX { get; set; }
        public int TotalBlack { get; set; }
        public int TotalSize { get; set; }
    }
}
