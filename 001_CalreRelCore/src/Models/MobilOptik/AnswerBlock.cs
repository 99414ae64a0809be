namespace CalreRel.Core.Models.MobilOptik
{
    /// <summary>
    /// A block of answer rows on an optical form template, in template units: Rows questions with
    /// Options bubbles each. BlockId is the exam section the block belongs to (booklet forms).
    /// </summary>
    public class AnswerBlock
    {
        public int BlockId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Rows { get; set; }
        public int Options { get; set; }
    }
}
