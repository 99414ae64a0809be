/*
 * Describes one answered question and works out its display state by comparing the student's
 * answer with the correct one.
 */
using CalreRel.Core.Models.Options;
using Xamarin.Forms;

namespace CalreRel.Core.Models.UserResult
{
    public class UserAnswer
    {
        public int QuestionId { get; set; }
        public int QuestionNumber { get; set; }
        public int EntityId { get; set; }
        public string CorrectAnswer { get; set; }
        public string StudentAnswer { get; set; }
        public OptionGroup OptionGroup { get; set; }
        /// <summary>
        /// A null or empty answer is shown as a dash.
        /// </summary>
        public string StudentAnswerTxt => !string.IsNullOrEmpty(StudentAnswer) ? StudentAnswer : "-";
        public bool IsNull => string.IsNullOrEmpty(StudentAnswer);
        /// <summary>
        /// Plain string equality, so any difference in case or spacing counts as wrong.
        /// </summary>
        public bool IsTrue => StudentAnswer == CorrectAnswer;
        /// <summary>
        /// Null is checked first, so an unanswered question gets the null color even when
        /// CorrectAnswer is also empty.
        /// </summary>
        public Color ResultBg => IsNull ? AppColors.NullQuestionColor : IsTrue ? AppColors.TrueQuestionColor : AppColors.WrongQuestionColor;
        public string Icon => IsNull ? "\uDB82\uDEA5" : IsTrue ? "\uDB81\uDDE1" : "\uDB80\uDD5A";
        public string Earnings { get; set; }
        public bool HasEarnings => !string.IsNullOrEmpty(Earnings);
        public bool HasSolution { get; set; }
        public double? Point { get; set; }
    }
}
