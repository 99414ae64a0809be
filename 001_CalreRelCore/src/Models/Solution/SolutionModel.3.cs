/*
 * Holds one question's solution for display and binding: its number, its correct answer, links to
 * solution media, the kind of solution, a highlight colour and a selection command. Every setter
 * returns early when the new value equals the stored one, so listeners only hear about real
 * changes. Otherwise it stores the value and raises change notifications for the property itself
 * and for each computed property that reads it. Title, Text and CorrectAnswerStr come from
 * QuestionNumber and CorrectAnswer, and the three Solution flags come from SolutionType. None of
 * these has a field, so the matching setters are the only things that refresh them.
 */
using MvvmCross.ViewModels;
using System.Windows.Input;
using CalreRel.Core.Enums;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Solution
{
    public class SolutionModel : MvxViewModel
    {
        private int _questionId;
        private int _questionNumber;
        private string _correctAnswer;
        private string _solutionImageUrl;
        private string _solutionVideoUrl;
        private string _showVideoUrl;
        private bool _isVideoApproved;
        private SolutionType _solutionType;
        private Color _currentSolutionColor;
        private ICommand _solutionSelectedCommand;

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

        public int QuestionNumber
        {
            get => _questionNumber;
            set
            {
                if (_questionNumber == value)
                {
                    return;
                }

                _questionNumber = value;
                // Title and Text both embed QuestionNumber, so their bindings are told to re-read
                // before the number itself is announced.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => QuestionNumber);
            }
        }

        /// <summary>
        /// For QuestionNumber 5 and CorrectAnswer "B" this yields "5.Soru - B"; the answer part
        /// always goes through CorrectAnswerStr and never through the raw field.
        /// </summary>
        public string Title => $"{QuestionNumber}.Soru - {CorrectAnswerStr}";

        /// <summary>
        /// Uses the same inputs as Title without the literal suffix, so 5 and "B" give "5 - B".
        /// </summary>
        public string Text => $"{QuestionNumber} - {CorrectAnswerStr}";

        public string CorrectAnswer
        {
            get => _correctAnswer;
            set
            {
                // The ordinal comparison is case-sensitive, so replacing "B" with "b" counts as a
                // change; two nulls count as equal and raise nothing.
                if (string.Equals(_correctAnswer, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _correctAnswer = value;
                // Three computed strings read the answer, so each is re-announced before the
                // answer itself.
                RaisePropertyChanged(() => CorrectAnswerStr);
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => CorrectAnswer);
            }
        }

        public string CorrectAnswerStr
        {
            get
            {
                if (string.IsNullOrEmpty(CorrectAnswer))
                {
                    return "-";
                }

                // Only a single-character answer is shown as it is: null or "" give "-", "C" gives
                // "C", and any longer value such as "AB" also becomes "-".
                return CorrectAnswer.Length <= 1 ? CorrectAnswer : "-";
            }
        }

        public string SolutionImageUrl
        {
            get => _solutionImageUrl;
            set
            {
                if (string.Equals(_solutionImageUrl, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _solutionImageUrl = value;
                RaisePropertyChanged(() => SolutionImageUrl);
            }
        }

        public string SolutionVideoUrl
        {
            get => _solutionVideoUrl;
            set
            {
                if (string.Equals(_solutionVideoUrl, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _solutionVideoUrl = value;
                RaisePropertyChanged(() => SolutionVideoUrl);
            }
        }

        public string ShowVideoUrl
        {
            get => _showVideoUrl;
            set
            {
                if (string.Equals(_showVideoUrl, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _showVideoUrl = value;
                RaisePropertyChanged(() => ShowVideoUrl);
            }
        }

        public bool IsVideoApproved
        {
            get => _isVideoApproved;
            set
            {
                if (_isVideoApproved == value)
                {
                    return;
                }

                _isVideoApproved = value;
                RaisePropertyChanged(() => IsVideoApproved);
            }
        }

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
                // Each flag compares against a different SolutionType member, so at most one can
                // be true; all three are re-announced because any of them may flip.
                RaisePropertyChanged(() => SolutionIsVideo);
                RaisePropertyChanged(() => SolutionIsImage);
                RaisePropertyChanged(() => NoSolution);
                RaisePropertyChanged(() => SolutionType);
            }
        }

        public bool SolutionIsVideo => SolutionType == SolutionType.Video;

        public bool SolutionIsImage => SolutionType == SolutionType.Image;

        public bool NoSolution => SolutionType == SolutionType.NoSolution;

        public SolutionModel()
        {
            // Written to the field rather than the property, so no notification is raised during
            // construction; later changes go through the setter and notify.
            _currentSolutionColor = AppColors.SecondaryColor;
        }

        public Color CurrentSolutionColor
        {
            get => _currentSolutionColor;
            set
            {
                // Colours are compared with ==, so assigning an equal colour raises nothing.
                if (_currentSolutionColor == value)
                {
                    return;
                }

                _currentSolutionColor = value;
                RaisePropertyChanged(() => CurrentSolutionColor);
            }
        }

        public ICommand SolutionSelectedCommand
        {
            get => _solutionSelectedCommand;
            set
            {
                // object.Equals handles null on either side, so setting the first command or
                // clearing it still notifies.
                if (Equals(_solutionSelectedCommand, value))
                {
                    return;
                }

                _solutionSelectedCommand = value;
                RaisePropertyChanged(() => SolutionSelectedCommand);
            }
        }
    }
}
