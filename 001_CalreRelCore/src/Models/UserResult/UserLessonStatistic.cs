/*
 * Holds the answer counts and net for one lesson within an exam result, optionally with its
 * individual answers.
 */
using System;
using System.Collections.Generic;
using CalreRel.Core.Services;

namespace CalreRel.Core.Models.UserResult
{
    public class UserLessonStatistic
    {
        public string LessonName { get; set; }
        public int AppLessonId { get; set; }
        public int CorrectAnswerCount { get; set; }
        public int WrongAnswerCount { get; set; }
        public int NullAnswerCount { get; set; }
        /// <summary>
        /// Derived rather than stored: 10 correct, 2 wrong and 3 blank give 15.
        /// </summary>
        public int QuestionCount => WrongAnswerCount + CorrectAnswerCount + NullAnswerCount;
        public double NetCount { get; set; }
        public DateTime ResultDate { get; set; }
        public int? TryingExamResultId { get; set; }
        public List<UserAnswer> UserAnswers{ get; set; }
    }
}
