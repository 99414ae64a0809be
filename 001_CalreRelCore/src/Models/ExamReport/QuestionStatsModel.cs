using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>
    /// One question of a reported result; the answer text, colour and icon come from UserAnswer.
    /// </summary>
    public class QuestionStatsModel : UserAnswer
    {
    }
}
