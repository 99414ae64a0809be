/*
 * Holds a question's solution data for binding: number, correct answer, image and video URLs, an
 * approval flag and the solution kind, with display strings and flags derived from them. Each
 * setter returns early on an unchanged value and otherwise raises notifications for itself and for
 * the computed properties that read it. The solution kind is mapped to separate Video, Image and
 * NoSolution flags so a view can switch between showing a video, an image or a no-solution state.
 */
using System;
using System.Windows.Input;
using CalreRel.Core.Enums;
using CalreRel.Core.Messages.Library;
using CalreRel.Core.Models.Options;
using CalreRel.Core.VideoLibrary;
using CalreRel.Core.ViewModels;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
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

                // Both display strings start with the number, so they are refreshed with it.
                _questionNumber = value;
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => QuestionNumber);
            }
        }

        /// <summary>
        /// For question 12 with answer "D" these give "12.Soru - D" and "12 - D"; with no answer or
        /// a multi-character one they end after the number and a space, as in "12.Soru ".
        /// </summary>
        public string Title => $"{ QuestionNumber }.Soru {CorrectAnswerStr}";
        
        public string Text => $"{ QuestionNumber } {CorrectAnswerStr}";
        
        public string CorrectAnswer
        {
            get => _correctAnswer;
            set
            {
                if (string.Equals(_correctAnswer, value, StringComparison.Ordinal))
                {
                    return;
                }

                _correctAnswer = value;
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
                // Only a single-character answer yields a suffix such as "- D"; null, empty or
                // longer values give an empty string.
                if (!string.IsNullOrEmpty(CorrectAnswer) && CorrectAnswer.Length == 1)
                {
                    return "- "+CorrectAnswer;
                }
                return "";
            }
        }

        public string SolutionImageUrl
        {
            get => _solutionImageUrl;
            set
            {
                if (string.Equals(_solutionImageUrl, value, StringComparison.Ordinal))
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
                if (string.Equals(_solutionVideoUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _solutionVideoUrl = value;
                // VideoUri is built from this URL, so it is re-announced with it.
                RaisePropertyChanged(() => VideoUri);
                RaisePropertyChanged(() => SolutionVideoUrl);
            }
        }       
        /// <summary>
        /// ShowVideoUrl and IsVideoApproved are only stored and announced; nothing else in this
        /// class reads them.
        /// </summary>
        public string ShowVideoUrl
        {
            get => _showVideoUrl;
            set
            {
                if (string.Equals(_showVideoUrl, value, StringComparison.Ordinal))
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
                RaisePropertyChanged(()=>IsVideoApproved);
            }
        }

        /// <summary>
        /// Each read creates a new video source pointing at SolutionVideoUrl.
        /// </summary>
        public UriVideoSource VideoUri => new UriVideoSource { Uri = SolutionVideoUrl};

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
                // The three kind flags all read SolutionType, so each is refreshed whenever it
                // changes.
                RaisePropertyChanged(()=>SolutionIsVideo);
                RaisePropertyChanged(()=>SolutionIsImage);
                RaisePropertyChanged(()=>NoSolution);
                RaisePropertyChanged(() => SolutionType);
            }
        }
        
        public bool SolutionIsVideo => SolutionType == SolutionType.Video;

        public bool SolutionIsImage => SolutionType == SolutionType.Image;

        public bool NoSolution => SolutionType == SolutionType.NoSolution;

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
                RaisePropertyChanged(()=>CurrentSolutionColor);
            }
        }
        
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
        /// <summary>
        /// The starting solution color is written to the field directly, so no change notification
        /// is raised during construction.
        /// </summary>
        public SolutionModel()
        {
            _currentSolutionColor = AppColors.SecondaryColor;
        }
    }
}
