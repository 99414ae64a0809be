using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Options;

namespace CalreRel.Core.Models.Test
{
    public static class TestExtensions
    {
        /// <summary>
        /// Gives every question of the test an option group of the test's choice count, ready to
        /// be answered; showCorrectAnswer marks the right option.
        /// </summary>
        public static void CreateQuestionOptions(this TestModel test, bool showCorrectAnswer = true) =>
            CreateQuestionOptions(test.Questions, test.ChoiceCount, showCorrectAnswer);

        public static void CreateQuestionOptions(this TestSolveModel test, bool showCorrectAnswer = true) =>
            CreateQuestionOptions(test.Questions, test.ChoiceCount, showCorrectAnswer);

        private static void CreateQuestionOptions(List<QuestionModel> questions, int choiceCount, bool showCorrectAnswer)
        {
            foreach (var question in questions)
            {
                question.OptionsCount = choiceCount;
                question.OptionGroup = new OptionGroup(choiceCount, showCorrectAnswer, question.CorrectAnswer);
            }
        }

        /// <summary>
        /// Leaves every question of the test unanswered.
        /// </summary>
        public static Task ClearAllAnswers(this TestModel test)
        {
            foreach (var option in test.Questions.SelectMany(q => q.OptionGroup.Options))
                option.IsSelected = false;
            return Task.CompletedTask;
        }
    }
}
