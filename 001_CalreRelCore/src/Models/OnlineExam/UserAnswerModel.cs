using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Models.OnlineExam
{
    /// <summary>
    /// One question of an online exam result; the answer text, colour and icon come from
    /// UserAnswer.
    /// </summary>
    public class UserAnswerModel : UserAnswer
    {
    }
}
