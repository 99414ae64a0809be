using System.Collections.Generic;

namespace CalreRel.Core.Models.OnlineExam
{
    /// <summary>A lesson's counts in an online exam result, with its answered questions.</summary>
    public class PreviewExamResultLessonModel
    {
        public string LessonName { get; set; }
        public int CorrectAnswerCount { get; set; }
        public int WrongAnswerCount { get; set; }
        public int NullAnswerCount { get; set; }
        public double NetCount { get; set; }
        public List<UserAnswerModel> UserAnswers { get; set; } = new List<UserAnswerModel>();
    }
}
