/*
 * Converts smart-book questions in two steps: server QuestionModel objects become DbQuestion
 * records for offline storage, and stored DbQuestion records become SbQuestion objects that the
 * page answers. Only the list's element type tells the two CreateQuestionOptions overloads apart.
 * Each returns a new list with one element per input, in the same order, and leaves the input list
 * as it was.
 */
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.Models.Exam;

namespace CalreRel.Core.Models.SmartBook
{
    /// <summary>
    /// In the second step CorrectAnswer and OptionsCount go only to the SbQuestion constructor,
    /// which builds the options; the other fields are copied one to one. An empty list gives an
    /// empty list, and a null list makes Select throw.
    /// </summary>
    public static class SmartBookQuestionOptions
    {
        /// <summary>
        /// The server's questions of a smart book in the form kept offline in LiteDB.
        /// </summary>
        public static List<DbQuestion> CreateQuestionOptions(this List<QuestionModel> questions) =>
            questions.Select(q => new DbQuestion
            {
                Title = q.Title,
                BookId = q.BookId,
                TestId = q.TestId,
                LessonId = q.LessonId,
                QuestionId = q.QuestionId,
                QuestionNumber = q.QuestionNumber,
                Page = q.Page,
                CorrectAnswer = q.CorrectAnswer,
                QuestionImageUrl = q.QuestionImageUrl,
                SolutionImageUrl = q.SolutionImageUrl,
                OptionsCount = q.OptionsCount,
                RootQuestionImageUrl = q.RootQuestionImageUrl,
                HasRoot = q.HasRoot,
                HasImage = q.HasImage,
                QuestionType = q.QuestionType
            }).ToList();

        /// <summary>
        /// The stored questions with their options built, ready to be answered on the page;
        /// showCorrectAnswer marks the right option.
        /// </summary>
        public static List<SbQuestion> CreateQuestionOptions(this List<DbQuestion> questions, bool showCorrectAnswer = false) =>
            questions.Select(q => new SbQuestion(q.OptionsCount, showCorrectAnswer, q.CorrectAnswer)
            {
                Title = q.Title,
                BookId = q.BookId,
                TestId = q.TestId,
                LessonId = q.LessonId,
                QuestionId = q.QuestionId,
                QuestionNumber = q.QuestionNumber,
                Page = q.Page,
                QuestionImageUrl = q.QuestionImageUrl,
                SolutionImageUrl = q.SolutionImageUrl,
                RootQuestionImageUrl = q.RootQuestionImageUrl,
                HasRoot = q.HasRoot,
                HasImage = q.HasImage,
                QuestionType = q.QuestionType
            }).ToList();
    }
}
