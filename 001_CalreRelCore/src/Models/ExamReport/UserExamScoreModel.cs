namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>The score of one score type in a reported result.</summary>
    public class UserExamScoreModel
    {
        public string ScoreType { get; set; }
        public double Score { get; set; }

        /// <summary>The row text of the score list, e.g. "TYT : 312.500".</summary>
        public string Title => $"{ScoreType} : {Score:0.000}";
    }
}
