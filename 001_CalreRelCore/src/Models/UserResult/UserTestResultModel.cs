/*
 * Holds the result of a single test attempt: answer counts, net, ranking, an optional score and a
 * report link, with flags that a view can bind to.
 */
using System;
using System.Collections.Generic;

namespace CalreRel.Core.Models.UserResult
{
    public class UserTestResultModel
    {
        public UserTestResultModel()
        {
            // Starts UserAnswers as an empty list rather than null.
            UserAnswers = new List<UserAnswer>();
        }

        public int Id { get; set; }
        public int UserId { get; set; }
        public string TestTitle { get; set; }
        public string BookContentName { get; set; }
        public string BookName { get; set; }
        /// <summary>
        /// Stored on its own; nothing here keeps it equal to the sum of the three answer counts.
        /// </summary>
        public int QuestionCount { get; set; }
        public string DurationText { get; set; }
        public int TestId { get; set; }
        public int CorrectAnswerCount { get; set; }
        public int WrongAnswerCount { get; set; }
        public int NullAnswerCount { get; set; }
        public DateTime ResultDate { get; set; }
        public double NetCount { get; set; }
        public int TotalParticipants { get; set; }
        public int UserRank { get; set; }
        /// <summary>
        /// Same rule as UserScoreModel.ShowRank: both values must be positive.
        /// </summary>
        public bool ShowRank => TotalParticipants > 0 && UserRank > 0;
        public List<UserAnswer> UserAnswers { get; set; }
        public bool HasSolution { get; set; }
        public int? AssignmentId { get; set; }
        public double? Score { get; set; }
        public string ScoreComment { get; set; }
        /// <summary>
        /// Needs both a score and a non-empty comment; a score without a comment stays hidden.
        /// </summary>
        public bool ShowScore => Score != null && !string.IsNullOrEmpty(ScoreComment);
        public string ResultReportUrl { get; set; }
        public bool ShowResultReport => !string.IsNullOrEmpty(ResultReportUrl);
    }
}
