/*
 * A selectable answer option that keeps its text and selected flag, colors itself gray when
 * selected and white otherwise, and on its command calls SelectOption with false.
 */
using System;
using System.Windows.Input;
using CalreRel.Core.ViewModels;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace CalreRel.Core.Models.Options
{
    public partial class Option : BaseViewModel
    {
        private string _optionText;
        private bool _isSelected;
        private Color _backgroundColor;

        /// <summary>
        /// The owning group is optional and may be null.
        /// </summary>
        public Option(OptionGroup optionGroup = null)
        {
            OptionGroup = optionGroup;
            BackgroundColor = Color.White;
        }
        
        public string OptionText
        {
            get => _optionText;
            set
            {
                if (string.Equals(_optionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _optionText = value;
                RaisePropertyChanged(() => OptionText);
            }
        }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                // Selection and color stay in step: a selected option gets gray 117,117,117 and a
                // deselected one white.
                SetProperty(ref _isSelected, value);
                BackgroundColor = value ? Color.FromArgb(117, 117, 117) : Color.White;
            }
        }
        /// <summary>
        /// A new Command object is created on each read of this property.
        /// </summary>
        public ICommand OptionSelectedCommand => new Command(OptionSelectioned);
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

        private async void OptionSelectioned()
        {
            await this.SelectOption(false);
        }
    }

}
