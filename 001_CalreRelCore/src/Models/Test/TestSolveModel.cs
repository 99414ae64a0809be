/*
 * Answer statistics for one assigned test, counted live from its question list each time a
 * property is read.
 */
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Exam;
using MvvmCross;

namespace CalreRel.Core.Models.Test
{
    public partial class TestSolveModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int AssignmentId { get; set; }

        public int StudentId { get; set; }

        public int? TestResultId { get; set; }

        public int BookId { get; set; }

        public int ChoiceCount { get; set; }

        public int? StartPageNumber { get; set; }

        public int? EndPageNumber { get; set; }

        public List<QuestionModel> Questions { get; set; }

        /// <summary>
        /// Every count below reads Questions, so reading any of them with a null list throws.
        /// </summary>
        public int QuestionCount => Questions.Count;

        public int SolvedQuestionCount => Questions.Count(c => c.IsSolved);

        public int NullAnswerCount => Questions.Count(c => !c.IsSolved);

        public int CorrectAnswerCount => Questions.Count(c => c.IsTrue);

        /// <summary>
        /// Answered questions that are not correct; unanswered ones count only in NullAnswerCount.
        /// </summary>
        public int WrongAnswerCount => Questions.Count(c => c.IsSolved && !c.IsTrue);

        /// <summary>
        /// For example 3 solved out of 10 gives 0.3; with no questions the division is 0 / 0.0,
        /// which gives NaN.
        /// </summary>
        public double Progress => this.SolvedQuestionCount / (double)this.QuestionCount;

        /// <summary>
        /// Needs both a stored result id and a non-admin current user from the IoC container, so
        /// admins always see the test as unsolved.
        /// </summary>
        public bool IsSolved => this.TestResultId.HasValue && !Mvx.IoCProvider.Resolve<IWorkContext>().CurrentUser.IsAdmin;
    }
}
