namespace CalreRel.Core.Models.Exam
{
    /// <summary>The weight of a lesson's net count in one score type.</summary>
    public class LessonCoefficientModel
    {
        public int ScoreTypeModelId { get; set; }
        public ScoreTypeModel ScoreTypeModel { get; set; }
        public double Coefficient { get; set; }
    }
}
