namespace CalreRel.Core.Models.Exam
{
    /// <summary>
    /// A score type of an exam (e.g. TYT): the score starts at BaseScore, and every FactorConstant
    /// wrong answers cancel one right answer (0 = no penalty).
    /// </summary>
    public class ScoreTypeModel
    {
        public int ScoreTypeId { get; set; }
        public string Name { get; set; }
        public double BaseScore { get; set; }
        public double FactorConstant { get; set; }
    }
}
