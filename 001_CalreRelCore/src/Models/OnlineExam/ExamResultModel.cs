/*
 * Holds the data for one result screen: user and school details, duration text, the result date,
 * score-type and per-lesson result lists, and whether and when the result may be shown.
 */
using System;
using System.Collections.Generic;

namespace CalreRel.Core.Models.OnlineExam
{
    public class ExamResultModel
    {
        public string UserTitle { get; set; }

        public string ExamName { get; set; }

        public int ExamId { get; set; }

        /// <summary>
        /// True whenever ExamId is nonzero, so a model left with the default ExamId of 0 is not
        /// treated as an exam result.
        /// </summary>
        public bool IsExamResult => this.ExamId != 0;

        public string ProfilePicture { get; set; }

        public string SchoolName { get; set; }

        public string DistrictName { get; set; }

        public string ProvinceName { get; set; }

        public bool HasSchool { get; set; }

        public string DurationText { get; set; }

        public DateTime ResultDate { get; set; }

        public List<ScoreTypeResultModel> ScoreTypeResults { get; set; }

        public List<PreviewExamResultLessonModel> LessonModels { get; set; }

        public bool ExamResultVisible { get; set; }

        public DateTime? ExamResultVisibleDate { get; set; }
    }
}
