/*
 * Summarizes one exam attempt, with results per score type and answer statistics per lesson, and
 * builds a compact text summary of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreRel.Core.Models.UserResult
{
    public class UserExamResult
    {
        /// <summary>
        /// Both lists start empty, so ScoreString can join them without any setup.
        /// </summary>
        public UserExamResult()
        {
            UserScores = new List<UserScoreModel>();
            UserLessonStatistics = new List<UserLessonStatistic>();
        }

        public Guid Guid { get; set; }
        public int? Id { get; set; }
        public int? TryingExamId { get; set; }
        public int? TryingExamCategoryId { get; set; }
        public string TryingExamName { get; set; }
        public string Name { get; set; }
        public int? UserId { get; set; }
        public List<UserLessonStatistic> UserLessonStatistics { get; set; }
        public List<UserScoreModel> UserScores { get; set; }
        public bool IsTryingExamResult => !TryingExamId.HasValue;
        public string DurationText { get; set; }
        public DateTime? ResultDate { get; set; }
        public string ResultDateStr => ResultDate?.ToString("dd.MM.yyyy HH:mm") ?? "";

        /// <summary>
        /// Joins the scores and the lesson counts. For example, one score A of 350 and a lesson
        /// Math with 10 correct and 2 wrong gives "A:350 (Math:D:10,Y:2)", while a new instance
        /// gives " ()".
        /// </summary>
        public string ScoreString => (UserScores != null ? string.Join(",", UserScores.Select(x => x.ScoreTypeName + ":" + x.Score)) : "")
                                     + " (" + string.Join(",", UserLessonStatistics.Select(x => x.LessonName + ":D:" + x.CorrectAnswerCount + ",Y:" + x.WrongAnswerCount)) + ")";
    }
}
