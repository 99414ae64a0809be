/*
 * A smart-book question row stored in LiteDB, keyed by QuestionId, with flags derived from its
 * type, correct answer and solution image address.
 */
using System;
using CalreRel.Core.Enums;
using LiteDB;

namespace CalreRel.Core.Models.SmartBook
{
    public class DbQuestion
    {
        public string Title { get; set; }
        public int BookId { get; set; }

        public int TestId { get; set; }

        public int LessonId { get; set; }

        /// <summary>
        /// LiteDB uses QuestionId as the document key, so each question id maps to one stored row.
        /// </summary>
        [BsonId]
        public int QuestionId { get; set; }

        public int QuestionNumber { get; set; }

        public int Page { get; set; }
        /// <summary>
        /// Doğru cevap
        /// </summary>
        public string CorrectAnswer { get; set; }

        /// <summary>
        /// Soru resim urL'si
        /// </summary>
        public string QuestionImageUrl { get; set; }

        public string SolutionImageUrl { get; set; }

        /// <summary>
        /// Şıkların sayısı
        /// </summary>
        public int OptionsCount { get; set; }

        public string RootQuestionImageUrl { get; set; }

        public bool HasRoot { get; set; }

        public bool HasImage { get; set; }

        public QuestionType QuestionType { get; set; }

        /// <summary>
        /// Options are shown only for multiple-choice questions.
        /// </summary>
        public bool ShowOptions => this.QuestionType == QuestionType.MultipleChoice;

        public bool ShowCorrectAnswer => !string.IsNullOrEmpty(this.CorrectAnswer);



        /// <summary>
        /// For example "s1.jpg" gives true, while "s1.png" or "S1.JPG" gives false, since EndsWith
        /// is case-sensitive here.
        /// </summary>
        public bool ShowSolution => !string.IsNullOrEmpty(this.SolutionImageUrl) && this.SolutionImageUrl.EndsWith(".jpg");
    }
}
