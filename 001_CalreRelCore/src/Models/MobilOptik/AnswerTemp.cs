namespace CalreRel.Core.Models.MobilOptik
{
    /// <summary>
    /// How one bubble of a row was read: its black pixels, its size, the fill ratio of its marked
    /// spans (0-100), and whether it counts as the row's single mark.
    /// </summary>
    public class AnswerTemp
    {
        public int TotalBlack { get; set; }
        public int TotalBytes { get; set; }
        public double Ratio { get; set; }
        public bool IsTrue { get; set; }
        public string TempText { get; set; }
    }
}
