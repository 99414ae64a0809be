using System.Collections.Generic;

namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>A lesson's gain report in an exam category: one entry per subject.</summary>
    public class LessonStats
    {
        public string LessonName { get; set; }
        public List<LessonGainStats> GainReports { get; set; } = new List<LessonGainStats>();
    }

    /// <summary>A subject's question counts and success rate; Childs are its sub-subjects.</summary>
    public class LessonGainStats
    {
        public string Title { get; set; }
        public int QuestionCount { get; set; }
        public int CorrectAnswerCount { get; set; }
        public int WrongAnswerCount { get; set; }
        public int EmptyCount { get; set; }
        public double SuccessRate { get; set; }
        public List<LessonGainStats> Childs { get; set; } = new List<LessonGainStats>();
    }
}
