namespace CalreRel.Core.Models.OnlineExam
{
    /// <summary>
    /// One answer as sent when an exam, test or assignment is finished. QuestionNumber counts
    /// within its section, so QuestionId (and LessonId) tell answers apart. UserAnswer is the
    /// chosen option letter, empty when the question was left blank.
    /// </summary>
    public class UserAnswers
    {
        public int QuestionId { get; set; }
        public int QuestionNumber { get; set; }
        public int LessonId { get; set; }
        public string UserAnswer { get; set; }
        public string CorrectAnswer { get; set; }
        public double? Point { get; set; }
    }
}
