/*
 * Bindable view model for one answer option in a multiple-choice question, holding its text, its
 * correct and selected flags and its background colour. Each setter returns early when the value
 * is unchanged, so PropertyChanged fires only on a real change. Selecting or deselecting switches
 * the background between grey and white. When ShowCorrectAnswer is on, the change is also passed
 * to the owning OptionGroup through ShowCorrect.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CalreRel.Core.ViewModels;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace CalreRel.Core.Models.Options
{
    /// <summary>
    /// Option for a multiple choice question
    /// </summary>
    public partial class Option : BaseViewModel
    {
        private string _optionText;
        private bool _showCorrectAnswer;
        private bool _isCorrect;
        private bool _isSelected;
        private Color _backgroundColor;

        /// <summary>
        /// Constructor for <see cref="Option" />
        /// </summary>
        public Option(OptionGroup optionGroup = null, bool showCorrectAnswer = false)
        {
            // OptionGroup is only dereferenced by the IsSelected setter, and only when
            // ShowCorrectAnswer is true.
            OptionGroup = optionGroup;
            // White is the same colour the IsSelected setter uses for an unselected option, so a
            // new option starts looking unselected.
            BackgroundColor = Color.White;
            ShowCorrectAnswer = showCorrectAnswer;
        }

        /// <summary>
        /// Text associated with the <see cref="Option" />
        /// </summary>
        public OptionGroup OptionGroup { get; set; }

        public string OptionText
        {
            get { return _optionText; }
            set
            {
                // The ordinal comparison is case-sensitive, so changing "a" to "A" counts as a
                // change and raises a notification, while two nulls count as equal.
                if (string.Equals(_optionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _optionText = value;
                RaisePropertyChanged(() => OptionText);
            }
        }


        /// <summary>
        /// Weather or not to show the option correct
        /// </summary>
        public bool ShowCorrectAnswer
        {
            get { return _showCorrectAnswer; }
            set
            {
                if (_showCorrectAnswer == value)
                {
                    return;
                }
                _showCorrectAnswer = value;
                RaisePropertyChanged(() => ShowCorrectAnswer);
            }
        }
        
        /// <summary>
        /// Is the value correct
        /// </summary>
        public bool IsCorrect
        {
            get { return _isCorrect; }
            set
            {
                if (_isCorrect == value)
                {
                    return;
                }

                _isCorrect = value;
                RaisePropertyChanged(() => IsCorrect);
            }
        }

        /// <summary>
        /// Is the option selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // This guard ensures the colour update and the group call below run only when the
                // selection actually toggles.
                if (_isSelected == value)
                {
                    return;
                }

                SetProperty(ref _isSelected, value);
                // FromArgb with three values gives an opaque colour, here grey for selected and
                // white for deselected.
                BackgroundColor = value ? Color.FromArgb(117, 117, 117) : Color.White;

                // ShowCorrect runs on both selecting and deselecting, after the new state and
                // colour have been stored.
                if (ShowCorrectAnswer)
                {
                    OptionGroup.ShowCorrect();
                }
            }
        }

        /// <summary>
        /// Command of an option selected
        /// </summary>
        public ICommand OptionSelectedCommand => new Command(async () => await this.SelectOption());

        /// <summary>
        /// Background color of the option
        /// </summary>
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                // Equal colours are skipped so that bound views are not notified again.
                if (_backgroundColor == value)
                {
                    return;
                }
                SetProperty(ref _backgroundColor, value);
            }
        }
    }
}
