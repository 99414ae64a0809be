/*
 * A single answer choice for binding, holding its text, a selected flag and a background color.
 * Setting IsSelected also switches the background between gray and white. The command runs
 * SelectOption on this option. The constructor stores the owning OptionGroup, which may be null,
 * and starts the option on a white background.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

using Color = System.Drawing.Color;

namespace CalreRel.Core.Models.Options
{
    public partial class Option : ViewModels.BaseViewModel
    {
        private string _optionText;
        private bool _isSelected;
        /// <summary>
        /// Color here is System.Drawing.Color through the alias, so White and FromArgb come from
        /// System.Drawing rather than Xamarin.Forms.
        /// </summary>
        private Color _backgroundColor;

        public Option(OptionGroup optionGroup = null)
        {
            OptionGroup = optionGroup;
            BackgroundColor = Color.White;
        }

        #region Properties

        #region {0} OptionText

        public string OptionText
        {
            get => _optionText;
            set
            {
                if (String.Equals(_optionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _optionText = value;
                RaisePropertyChanged(() => OptionText);
            }
        }
        #endregion


        #region {0} IsSelected

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                // The early return above means SetProperty runs only on a real change, and the
                // background follows below.
                SetProperty(ref _isSelected, value);

                // Selected gives opaque gray (117, 117, 117) and deselected gives white; the
                // BackgroundColor setter itself skips equal colors.
                BackgroundColor = value ? Color.FromArgb(117, 117, 117) : Color.White;
            }
        }
        #endregion



        /// <summary>
        /// Each read creates a new Command. Running it awaits SelectOption on this option with
        /// false.
        /// </summary>
        public ICommand OptionSelectedCommand => new Command(async () => await this.SelectOption(false));
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                if (_backgroundColor == value)
                {
                    return;
                }

                SetProperty(ref _backgroundColor, value);
            }
        }



        #endregion
    }
}
