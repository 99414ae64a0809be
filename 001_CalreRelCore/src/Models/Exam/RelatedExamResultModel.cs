using System.Collections.Generic;
using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Models.Exam
{
    /// <summary>
    /// The user's result in the exam this one is related to; its scores are added to this exam's
    /// score of the same type.
    /// </summary>
    public class RelatedExamResultModel
    {
        public UserExamResult TryingExamResult { get; set; }
        public List<UserScoreModel> RelatedExamScores { get; set; } = new List<UserScoreModel>();
    }
}
