using System.Collections.Generic;

namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>A test (lesson) of a reported result: its counts and answered questions.</summary>
    public class UserExamTestResult
    {
        public string TestName { get; set; }
        public int CorrectAnswerCount { get; set; }
        public int WrongAnswerCount { get; set; }
        public int NullAnswerCount { get; set; }
        public double NetCount { get; set; }
        public List<QuestionStatsModel> UserAnswers { get; set; } = new List<QuestionStatsModel>();
    }
}
