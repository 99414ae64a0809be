/*
 * A smart-book question whose constructor builds the answer options, with solved and correct
 * states read live from the selected option and image addresses built on the content host.
 */
using CalreRel.Core.Models.Options;
using LiteDB;
using Newtonsoft.Json;

namespace CalreRel.Core.Models.SmartBook
{
    public class SbQuestion
    {
        /// <summary>
        /// The option letters come from optionsCount, and the correct answer is given both to the
        /// group and to this question.
        /// </summary>
        public SbQuestion(int optionsCount = 5, bool showCorrectAnswer = false, string correctAnswer = null)
        {
            this.OptionsCount = optionsCount;
            this.OptionGroup = new OptionGroup(optionsCount, showCorrectAnswer, correctAnswer);
            this.CorrectAnswer = correctAnswer;
        }

        public string Title { get; set; }
        public int BookId { get; set; }

        public int TestId { get; set; }
        public int LessonId { get; set; }

        [BsonId]
        public int QuestionId { get; set; }
        public int QuestionNumber { get; set; }
        public int Page { get; set; }
        public string CorrectAnswer { get; set; }
        public string QuestionImageUrl { get; set; }
        /// <summary>
        /// False for both null and empty URLs.
        /// </summary>
        public bool HasQuestionImage => !string.IsNullOrEmpty(this.QuestionImageUrl);

        public string SolutionImageUrl { get; set; }
        public string SolutionImageUrlApp => "https://content.example/" + this.SolutionImageUrl;



        /// <summary>
        /// OptionGroup and SelectedOption are marked BsonIgnore, so LiteDB stores no option
        /// selection; the group exists only as built by the constructor or set afterwards.
        /// </summary>
        [BsonIgnore]
        public Option SelectedOption => this.OptionGroup.SelectedOption;

        public string SelectedAnswer => SelectedOption?.OptionText;
        
        [BsonIgnore]
        public OptionGroup OptionGroup { get; set; }
        public int OptionsCount { get; set; }
        /// <summary>
        /// Solved as soon as any option in the group is selected.
        /// </summary>
        public bool IsSolved => this.SelectedOption != null;

        /// <summary>
        /// For example CorrectAnswer "B" with B selected gives true; with nothing selected it gives
        /// false, even when CorrectAnswer is null.
        /// </summary>
        public bool IsTrue => this.IsSolved && this.CorrectAnswer == this.SelectedAnswer;

        public string QuestionImageUrlApp => "https://content.example/" + this.QuestionImageUrl;

        public string RootQuestionImageUrl { get; set; }
        public string RootQuestionImageUrlApp => "https://content.example/" + this.RootQuestionImageUrl;

        public bool HasRoot { get; set; }

        public bool HasImage { get; set; }

        public Enums.QuestionType QuestionType { get; set; }

        public bool ShowOptions => this.QuestionType == Enums.QuestionType.MultipleChoice;

        public bool ShowCorrectAnswer => !string.IsNullOrEmpty(this.CorrectAnswer);

        /// <summary>
        /// Only a non-empty address ending in lower-case ".jpg" shows a solution.
        /// </summary>
        public bool ShowSolution => !string.IsNullOrEmpty(this.SolutionImageUrl) && this.SolutionImageUrl.EndsWith(".jpg");
    }
}
