/*
 * Holds one solution entry for a question as a bindable MVVM model. It has plain values set from
 * outside and read-only properties derived from them. Each setter returns early when the value is
 * unchanged. Otherwise it stores the value and raises the derived properties that read it, then
 * its own name, so bound views refresh Text, CorrectAnswerStr, HasImageSolution, VideoUri and the
 * three SolutionType flags whenever their inputs change. Derived values are recomputed on every
 * read and never cached.
 */
using System;
using System.Windows.Input;
using CalreRel.Core.Enums;
using CalreRel.Core.VideoLibrary;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Solution
{
    public class SolutionModel : MvxViewModel
    {
        int questionId;
        public int QuestionId
        {
            get => questionId;
            set
            {
                // An unchanged value returns before any notification is raised; every setter in
                // this class follows the same pattern.
                if (questionId == value)
                {
                    return;
                }

                questionId = value;
                RaisePropertyChanged(nameof(QuestionId));
            }
        }

        int questionNumber;
        public int QuestionNumber
        {
            get => questionNumber;
            set
            {
                if (questionNumber == value)
                {
                    return;
                }

                questionNumber = value;
                RaisePropertyChanged(nameof(QuestionNumber));
            }
        }

        string title;
        public string Title
        {
            get => title;
            set
            {
                // Ordinal comparison is case-sensitive, so a change in letter case alone still
                // stores the value and notifies; null and an empty string count as different
                // values.
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                // Text reads Title, so Text is notified along with Title itself.
                RaisePropertyChanged(nameof(Text));
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Joins the first character of Title and CorrectAnswerStr with a space. Title "Soru 3"
        /// with CorrectAnswer "B" gives "S - B", and a multi-character answer gives "S ". A null or
        /// empty Title contributes nothing, which leaves " - B".
        /// </summary>
        public string Text => $"{(string.IsNullOrEmpty(Title) ? null : Title.Substring(0, 1))} {CorrectAnswerStr}";

        string correctAnswer;
        public string CorrectAnswer
        {
            get => correctAnswer;
            set
            {
                if (string.Equals(correctAnswer, value, StringComparison.Ordinal))
                {
                    return;
                }

                correctAnswer = value;
                // CorrectAnswerStr and Text both derive from CorrectAnswer, so both are raised on
                // every accepted change.
                RaisePropertyChanged(nameof(CorrectAnswerStr));
                RaisePropertyChanged(nameof(Text));
                RaisePropertyChanged(nameof(CorrectAnswer));
            }
        }

        public string CorrectAnswerStr
        {
            get
            {
                // Only a single-character answer is shown, as "- " followed by that character;
                // null, empty and longer answers all yield an empty string.
                if (!string.IsNullOrEmpty(CorrectAnswer))
                {
                    if (CorrectAnswer.Length > 1)
                        return  "";
                    else
                        return  $"- {CorrectAnswer}";
                }
                return "";
            }
        }

        string solutionImageUrl;
        public string SolutionImageUrl
        {
            get => solutionImageUrl;
            set
            {
                if (string.Equals(solutionImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                solutionImageUrl = value;
                // HasImageSolution depends only on this URL and not on SolutionType, so an image
                // URL counts even when another solution type is selected.
                RaisePropertyChanged(nameof(HasImageSolution));
                RaisePropertyChanged(nameof(SolutionImageUrl));
            }
        }

        string solutionVideoUrl;
        public string SolutionVideoUrl
        {
            get => solutionVideoUrl;
            set
            {
                if (string.Equals(solutionVideoUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                solutionVideoUrl = value;
                RaisePropertyChanged(nameof(VideoUri));
                RaisePropertyChanged(nameof(SolutionVideoUrl));
            }
        }

        string showVideoUrl;
        public string ShowVideoUrl
        {
            get => showVideoUrl;
            set
            {
                if (string.Equals(showVideoUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                showVideoUrl = value;
                // Nothing in this class derives from ShowVideoUrl, so only its own name is raised.
                RaisePropertyChanged(nameof(ShowVideoUrl));
            }
        }

        bool isVideoApproved;
        public bool IsVideoApproved
        {
            get => isVideoApproved;
            set
            {
                if (isVideoApproved == value)
                {
                    return;
                }
                isVideoApproved = value;
                RaisePropertyChanged(nameof(IsVideoApproved));
            }
        }


        /// <summary>
        /// Builds a new UriVideoSource from the current SolutionVideoUrl on every read; the
        /// SolutionVideoUrl setter raises VideoUri so bindings fetch a fresh instance.
        /// </summary>
        public UriVideoSource VideoUri => new UriVideoSource { Uri = SolutionVideoUrl };

        SolutionType solutionType;
        public SolutionType SolutionType
        {
            get => solutionType;
            set
            {
                if (solutionType == value)
                {
                    return;
                }

                solutionType = value;
                // Each flag compares SolutionType with a single value, so at most one of them is
                // true at a time; all three are raised on any change.
                RaisePropertyChanged(nameof(SolutionIsVideo));
                RaisePropertyChanged(nameof(SolutionIsImage));
                RaisePropertyChanged(nameof(NoSolution));
                RaisePropertyChanged(nameof(SolutionType));
            }
        }

        public bool HasImageSolution => !string.IsNullOrEmpty(SolutionImageUrl);

        public bool SolutionIsVideo => SolutionType == SolutionType.Video;

        public bool SolutionIsImage => SolutionType == SolutionType.Image;

        public bool NoSolution => SolutionType == SolutionType.NoSolution;

        Color currentSolutionColor;
        public Color CurrentSolutionColor
        {
            get => currentSolutionColor;
            set
            {
                if (currentSolutionColor == value)
                {
                    return;
                }
                currentSolutionColor = value;
                RaisePropertyChanged(nameof(CurrentSolutionColor));
            }
        }

        ICommand solutionSelectedCommand;
        public ICommand SolutionSelectedCommand
        {
            get => solutionSelectedCommand;
            set
            {
                // The static Equals accepts null on either side before calling the command's own
                // Equals, so clearing the command or setting the first one both work.
                if (Equals(solutionSelectedCommand, value))
                {
                    return;
                }

                solutionSelectedCommand = value;
                RaisePropertyChanged(nameof(SolutionSelectedCommand));
            }
        }

        public SolutionModel()
        {
            // Assigns the field directly, so the starting colour is in place without raising a
            // change notification during construction.
            currentSolutionColor = AppColors.AccentColor;
        }
    }
}
