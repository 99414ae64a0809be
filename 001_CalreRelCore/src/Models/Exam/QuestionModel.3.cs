/*
 * Holds one exam question for data binding: its ids and number, the correct answer, question and
 * solution media links, and an OptionGroup that holds the user's chosen option. Each setter
 * returns early on an equal value. Otherwise it raises a notification for itself and for every
 * computed property that reads it, so bound titles, colors and result flags refresh together. The
 * computed members are not cached. IsSolved, IsTrue, ResultBg and BackgroundColor are worked out
 * on each read from the OptionGroup's selected option, the correct answer and the question number.
 */
using System;
using System.Windows.Input;

using CalreRel.Core.Enums;
using CalreRel.Core.Models.Options;

using MvvmCross.ViewModels;

using Xamarin.Forms;

namespace CalreRel.Core.Models.Exam
{
    public class QuestionModel : MvxViewModel
    {
        private int _lessonId;
        private int _questionId;
        private int _questionNumber;
        private string _correctAnswer;
        private string _questionImageUrl;
        private string _solutionImageUrl;
        private string _solutionVideoLink;
        private string _videoMp4Link;
        private SolutionType _solutionType;
        private OptionGroup _optionGroup;
        private int _optionCount;
        private Color _currentSolutionColor;
        private ICommand _solutionSelectedCommand;
        private ImageSource _rowImage;

        #region Properties

        /// <summary>
        /// OptionCount and the new OptionGroup both come from the same argument, so the group is
        /// sized to the count; with no argument both use 5.
        /// </summary>
        public QuestionModel(int optionCount = 5)
        {
            // The backing field is set directly, so no change notification fires for the starting
            // color during construction.
            _currentSolutionColor = AppColors.SecondaryColor;
            OptionCount = optionCount;
            OptionGroup = new OptionGroup(optionCount);
        }

        #region {0} LessonId

        public int LessonId
        {
            get => _lessonId;
            set
            {
                if (_lessonId == value)
                {
                    return;
                }

                _lessonId = value;
                RaisePropertyChanged(() => LessonId);
            }
        }

        #endregion

        #region {0} QuestionId

        public int QuestionId
        {
            get => _questionId;
            set
            {
                if (_questionId == value)
                {
                    return;
                }

                _questionId = value;
                RaisePropertyChanged(() => QuestionId);
            }
        }

        #endregion

        #region {0} QuestionNumber

        public int QuestionNumber
        {
            get => _questionNumber;
            set
            {
                if (_questionNumber == value)
                {
                    return;
                }

                // Title, Text, BackgroundColor and TextColor all read QuestionNumber, so each is
                // notified before the property itself.
                _questionNumber = value;
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => BackgroundColor);
                RaisePropertyChanged(() => TextColor);
                RaisePropertyChanged(() => QuestionNumber);
            }
        }

        #endregion

        #region {3}.{4}. Soru

        /// <summary>
        /// Example: QuestionNumber 3 with CorrectAnswer "B" gives "3.Soru - B" for Title and "3 -
        /// B" for Text; a null or "AB" answer gives "3.Soru - -".
        /// </summary>
        public string Title => $"{QuestionNumber}.Soru - {CorrectAnswerStr}";
        public string Text => $"{QuestionNumber} - {CorrectAnswerStr}";

        #endregion

        #region {0} CorrectAnswer

        public string CorrectAnswer
        {
            get => _correctAnswer;
            set
            {
                // Ordinal comparison treats two nulls as equal, so setting null over null raises
                // nothing.
                if (String.Equals(_correctAnswer, value, StringComparison.Ordinal))
                {
                    return;
                }

                _correctAnswer = value;
                RaisePropertyChanged(() => CorrectAnswerStr);
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Text);

                // IsTrue and ResultBg compare against CorrectAnswer, so changing the answer key
                // re-grades an already selected option on screen.
                RaisePropertyChanged(() => IsTrue);
                RaisePropertyChanged(() => ResultBg);
                RaisePropertyChanged(() => CorrectAnswer);
            }
        }

        /// <summary>
        /// Only a single-character answer is shown as is; null, "" and anything longer such as "AB"
        /// all display as "-".
        /// </summary>
        public string CorrectAnswerStr => string.IsNullOrEmpty(CorrectAnswer) || CorrectAnswer.Length > 1 ? "-" : CorrectAnswer;


        #endregion

        #region QuestionImageUrl


        public string QuestionImageUrl
        {
            get => _questionImageUrl;
            set
            {
                if (String.Equals(_questionImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _questionImageUrl = value;
                RaisePropertyChanged(() => HasQuestionImage);
                RaisePropertyChanged(() => QuestionImageUrl);
            }
        }

        /// <summary>
        /// True for any non-empty URL; the URL is not checked further.
        /// </summary>
        public bool HasQuestionImage => !string.IsNullOrEmpty(QuestionImageUrl);
        #endregion


        #region SolutionImageUrl

        public string SolutionImageUrl
        {
            get => _solutionImageUrl;
            set
            {
                if (String.Equals(_solutionImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _solutionImageUrl = value;
                RaisePropertyChanged(() => HasSolution);
                RaisePropertyChanged(() => SolutionImageUrl);
            }
        }


        #endregion

        /// <summary>
        /// A solution counts only when the link that matches SolutionType is non-empty. For
        /// example, with an image URL set but SolutionType Video and an empty video link, this is
        /// false. That is why both link setters and the SolutionType setter notify it.
        /// </summary>
        public bool HasSolution => (!string.IsNullOrEmpty(SolutionImageUrl) && SolutionIsImage) || (!string.IsNullOrEmpty(SolutionVideoLink) && SolutionIsVideo);

        #region SolutionVideoLink

        public string SolutionVideoLink
        {
            get => _solutionVideoLink;
            set
            {
                if (String.Equals(_solutionVideoLink, value, StringComparison.Ordinal))
                {
                    return;
                }

                _solutionVideoLink = value;
                RaisePropertyChanged(() => HasSolution);
                RaisePropertyChanged(() => SolutionVideoLink);
            }
        }
        #endregion

        #region VideoMp4Link

        /// <summary>
        /// No computed property here reads this link, so only its own notification is raised.
        /// </summary>
        public string VideoMp4Link
        {
            get => _videoMp4Link;
            set
            {
                if (String.Equals(_videoMp4Link, value, StringComparison.Ordinal))
                {
                    return;
                }

                _videoMp4Link = value;
                RaisePropertyChanged(() => VideoMp4Link);
            }
        }
        #endregion


        #region SolutionType

        public SolutionType SolutionType
        {
            get => _solutionType;
            set
            {
                if (_solutionType == value)
                {
                    return;
                }

                _solutionType = value;
                // HasSolution is notified with the two type flags because it combines each flag
                // with its matching link.
                RaisePropertyChanged(() => SolutionIsVideo);
                RaisePropertyChanged(() => HasSolution);
                RaisePropertyChanged(() => SolutionIsImage);
                RaisePropertyChanged(() => SolutionType);
            }
        }

        public bool SolutionIsVideo => SolutionType == SolutionType.Video;
        public bool SolutionIsImage => SolutionType == SolutionType.Image;
        #endregion

        /// <summary>
        /// Reads through the current OptionGroup on every access; no selection is stored on the
        /// question itself.
        /// </summary>
        public Option SelectedOption => OptionGroup.SelectedOption;

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public string SelectedAnswer => SelectedOption?.OptionText;

        #region {0} OptionGroup

        public OptionGroup OptionGroup
        {
            get => _optionGroup;
            set
            {
                if (Equals(_optionGroup, value))
                {
                    return;
                }

                // Swapping the group can change the selection, so every selection-derived property
                // is notified. BackgroundColor is included because it depends on IsSolved.
                _optionGroup = value;
                RaisePropertyChanged(() => SelectedOption);
                RaisePropertyChanged(() => SelectedAnswer);
                RaisePropertyChanged(() => IsTrue);
                RaisePropertyChanged(() => ResultBg);
                RaisePropertyChanged(() => IsSolved);


                RaisePropertyChanged(() => BackgroundColor);
                RaisePropertyChanged(() => OptionGroup);
            }
        }

        #endregion

        #region {0} OptionCount

        public int OptionCount
        {
            get => _optionCount;
            set
            {
                if (_optionCount == value)
                {
                    return;
                }

                _optionCount = value;
                RaisePropertyChanged(() => OptionCount);
            }
        }
        #endregion

        public bool IsSolved => SelectedOption != null;
        /// <summary>
        /// String == is an ordinal comparison. An unanswered question is never true, even when
        /// CorrectAnswer and SelectedAnswer are both null.
        /// </summary>
        public bool IsTrue => IsSolved && CorrectAnswer == SelectedAnswer;
        /// <summary>
        /// Parity picks the color pair and IsSolved picks the variant within it. Even numbers use
        /// ExamOddColor (solved) or ExamNullOddColor (unsolved), and odd numbers use ExamEvenColor
        /// or ExamNullEvenColor. Example: question 4, unanswered, gets ExamNullOddColor.
        /// </summary>
        public Color BackgroundColor => QuestionNumber % 2 == 0 ? IsSolved ? AppColors.ExamOddColor : AppColors.ExamNullOddColor : IsSolved ? AppColors.ExamEvenColor : AppColors.ExamNullEvenColor;
        /// <summary>
        /// Example: question 3 gets ExamOddColor and question 4 gets ExamEvenColor.
        /// </summary>
        public Color TextColor => QuestionNumber % 2 == 1 ? AppColors.ExamOddColor : AppColors.ExamEvenColor;

        /// <summary>
        /// Unanswered gives Beige, a wrong answer gives Red and a correct one gives Green.
        /// </summary>
        public Color ResultBg => IsSolved ? !IsTrue ? Color.Red : Color.Green : Color.Beige;

        #region {0} CurrentSolutionColor

        /// <summary>
        /// Starts as AppColors.SecondaryColor; nothing else in this class reads it.
        /// </summary>
        public Color CurrentSolutionColor
        {
            get => _currentSolutionColor;
            set
            {
                if (_currentSolutionColor == value)
                {
                    return;
                }

                _currentSolutionColor = value;
                RaisePropertyChanged(() => CurrentSolutionColor);
            }
        }
        #endregion

        #region {0} SolutionSelectedCommand

        public ICommand SolutionSelectedCommand
        {
            get => _solutionSelectedCommand;
            set
            {
                if (Equals(_solutionSelectedCommand, value))
                {
                    return;
                }

                _solutionSelectedCommand = value;
                RaisePropertyChanged(() => SolutionSelectedCommand);
            }
        }
        #endregion

        #region {0} RowImage

        public ImageSource RowImage
        {
            get => _rowImage;
            set
            {
                if (Equals(_rowImage, value))
                {
                    return;
                }

                // HasRowImage simply tracks whether an image source is present, so it is notified
                // on every change.
                _rowImage = value;
                RaisePropertyChanged(() => HasRowImage);
                RaisePropertyChanged(() => RowImage);
            }
        }

        public bool HasRowImage => RowImage != null;

        #endregion

        #endregion
    }
}
