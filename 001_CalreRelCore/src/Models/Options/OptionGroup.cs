/*
 * Builds the lettered answer options for one question and keeps track of which one is selected and
 * which one is correct.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalreRel.Core.Models.Exam;

namespace CalreRel.Core.Models.Options
{
    public partial class OptionGroup
    {
        /// <summary>
        /// optCount above five still yields only these five letters.
        /// </summary>
        public static readonly IList<string> AllOptions = new ReadOnlyCollection<string>(
        new List<string>() { "A", "B", "C", "D", "E" });

        public OptionGroup(int optCount, bool showCorrectAnswer = false, string correctAnswer = null)
        { 
            // For example, optCount 4 and correctAnswer "C" gives A, B, C, D with only C marked
            // correct; a null or unmatched correctAnswer leaves none correct.
            this.Options = new List<Option>(AllOptions.Take(optCount).Select(c =>
                new Option(this,showCorrectAnswer) { OptionText = c, IsCorrect = c == correctAnswer }).ToList());

            this.CorrectAnswer = correctAnswer;
        }

        public List<Option> Options { get; set; }

        /// <summary>
        /// Returns the first selected option, or null when nothing is selected.
        /// </summary>
        public Option SelectedOption => this.Options.FirstOrDefault(c => c.IsSelected);

        public Option CorrectOption => this.Options.FirstOrDefault(c => c.IsCorrect);

        public string CorrectAnswer { get; set; }

        public void ShowCorrect()
        {
            // No highlight happens when no option is marked correct.
            if (this.CorrectOption != null)
                this.CorrectOption.BackgroundColor = System.Drawing.Color.Green;
        }
    }
}
