namespace CalreRel.Core.Models.BatchScan.Params
{
    /// <summary>Filter of GetAllExamResults; a null ScoreTypeId or empty UserName filters nothing.</summary>
    public class ExamResultFilterParam
    {
        public int TryingExamId { get; set; }
        public int? ScoreTypeId { get; set; }
        public string UserName { get; set; }
    }
}
