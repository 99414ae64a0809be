namespace CalreRel.Core.Models.OnlineExam
{
    /// <summary>A lesson of an exam section and how many questions it has there.</summary>
    public class SectionLesson
    {
        public string Name { get; set; }
        public int QuestionCount { get; set; }
    }
}
