namespace CalreRel.Core.Models.OnlineExam
{
    /// <summary>The score of one score type in an exam result, with the overall rank.</summary>
    public class ScoreTypeResultModel
    {
        public string ScoreType { get; set; }
        public double Score { get; set; }
        public int CommonOrder { get; set; }
        public int CommonParticipantCount { get; set; }
    }
}
