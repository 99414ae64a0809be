/*
 * Carries what finishing an exam needs: the exam id, remaining seconds, optional booklet type and
 * user id, and the given answers.
 */
using System.Collections.Generic;

namespace CalreRel.Core.Models.OnlineExam
{
    public class FinishExamModel
    {
        public int ExamId { get; set; }

        public int RemainSeconds { get; set; }

        public int? BookLetType { get; set; }

        public int? UserId { get; set; }

        public List<UserAnswers> UserAnswers { get; set; }
    }
}
