/*
 * Holds one exam question's data for binding: ids, names, answer, image and video links, solution
 * kind and answer options, plus display text and colors derived from them. Each setter stores its
 * backing field, returns early when the value is unchanged, and otherwise raises change
 * notifications for itself and for each computed property that reads it, so bound views refresh
 * derived text and colors. The answer state is read from the OptionGroup, whose selected option
 * drives IsSolved, IsTrue and the row colors. A second view model lists trial exams under a
 * category id and name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CalreRel.Core.Enums;
using CalreRel.Core.Messages.Library;
using CalreRel.Core.Models.Options;
using CalreRel.Core.VideoLibrary;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Exam
{
    public class QuestionModel : MvxViewModel
    {
        private int _lessonId;
        private string _lessonName;
        private string _sectionName;
        private int _sectionId;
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

        /// <summary>
        /// The option count defaults to five and the OptionGroup is built with that same count;
        /// setting OptionCount later does not rebuild the group. The starting solution color goes
        /// straight into the field, so no notification fires during construction.
        /// </summary>
        public QuestionModel(int optionCount = 5)
        {
            _currentSolutionColor = AppColors.SecondaryColor;
            OptionCount = optionCount;
            OptionGroup = new OptionGroup(optionCount);
        }
        
        public int LessonId
        {
            get => _lessonId;
            set
            {
                // Every setter in this class returns here on an unchanged value, so assigning the
                // same data again does not refresh bound views.
                if (_lessonId == value)
                {
                    return;
                }

                _lessonId = value;
                RaisePropertyChanged(()=>LessonId);
            }
        }

        public string LessonName
        {
            get => _lessonName;
            set
            {
                if (string.Equals(_lessonName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _lessonName = value;
                // QTitle embeds the lesson name, so it is re-announced with it; the section name
                // setter does the same.
                RaisePropertyChanged(() => QTitle);
                RaisePropertyChanged(() => LessonName);
            }
        }

        public string SectionName
        {
            get => _sectionName;
            set
            {
                if (string.Equals(_sectionName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sectionName = value;
                RaisePropertyChanged(() => QTitle);
                RaisePropertyChanged(() => SectionName);
            }
        }

        public int SectionId
        {
            get => _sectionId;
            set
            {
                if (_sectionId == value)
                {
                    return;
                }

                _sectionId = value;
                RaisePropertyChanged(()=>SectionId);
            }
        }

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
                RaisePropertyChanged(()=>QuestionId);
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
                // The number appears in every title string and picks the row colors by parity, so
                // all of those are re-announced.
                RaisePropertyChanged(()=>QuestionNumberTxt);
                RaisePropertyChanged(()=>QTitle);
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => BackgroundColor);
                RaisePropertyChanged(() => TextColor);
                RaisePropertyChanged(() => QuestionNumber);
            }
        }

        /// <summary>
        /// With SectionName "S", LessonName "L", number 7 and answer "B", these give "7 .Soru", "S
        /// - L - 7.Soru", "7.Soru - B" and "7 - B".
        /// </summary>
        public string QuestionNumberTxt => $"{ QuestionNumber } .Soru";
        public string QTitle => $"{ SectionName } - { LessonName } - { QuestionNumber }.Soru";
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

                // A new answer changes the suffix text and whether the chosen option matches, so
                // titles, IsTrue and ResultBg are refreshed too.
                _correctAnswer = value;
                RaisePropertyChanged(() => CorrectAnswerStr);
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => IsTrue);
                RaisePropertyChanged(() => ResultBg);
                RaisePropertyChanged(() => CorrectAnswer);
            }
        }

        public string CorrectAnswerStr
        {
            get
            {
                // Only a one-character answer gives a suffix: "C" yields "- C", while null, empty
                // or a longer value such as "AB" yields an empty string.
                if (!string.IsNullOrEmpty(CorrectAnswer) && CorrectAnswer.Length == 1)
                {
                    return "- "+CorrectAnswer;
                }
                return "";
            }
        }

        public string QuestionImageUrl
        {
            get => _questionImageUrl;
            set
            {
                if (string.Equals(_questionImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _questionImageUrl = value;
                RaisePropertyChanged(() => HasQuestionImage);
                RaisePropertyChanged(()=>QuestionImageUrl);
            }
        }
        
        public bool HasQuestionImage => !string.IsNullOrEmpty(QuestionImageUrl);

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
                // HasSolution reads both solution links and SolutionType, so each of those setters
                // re-announces it.
                RaisePropertyChanged(()=>HasSolution);
                RaisePropertyChanged(() => SolutionImageUrl);
            }
        }
        
        /// <summary>
        /// A new video source pointing at VideoMp4Link is built on each read; HasSolution does not
        /// consider this link.
        /// </summary>
        public UriVideoSource VideoUri => new UriVideoSource { Uri = VideoMp4Link};
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when an image URL is set and the type
        /// is Image, or a video link is set and the type is Video; a video link with type Image
        /// gives false.
        /// </summary>
        public bool HasSolution => !string.IsNullOrEmpty(SolutionImageUrl) && SolutionIsImage ||!string.IsNullOrEmpty(SolutionVideoLink) && SolutionIsVideo;

        public string SolutionVideoLink
        {
            get => _solutionVideoLink;
            set
            {
                if (string.Equals(_solutionVideoLink, value, StringComparison.Ordinal))
                {
                    return;
                }

                _solutionVideoLink = value;
                RaisePropertyChanged(()=>HasSolution);
                RaisePropertyChanged(() => SolutionVideoLink);
            }
        }
        
        public string VideoMp4Link
        {
            get => _videoMp4Link;
            set
            {
                if (string.Equals(_videoMp4Link, value, StringComparison.Ordinal))
                {
                    return;
                }

                _videoMp4Link = value;
                RaisePropertyChanged(() => VideoUri);
                RaisePropertyChanged(() => VideoMp4Link);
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
                RaisePropertyChanged(()=>SolutionIsVideo);
                RaisePropertyChanged(()=>HasSolution);
                RaisePropertyChanged(()=>SolutionIsImage);
                RaisePropertyChanged(() => SolutionType);
            }
        }
        
        public bool SolutionIsVideo => SolutionType == SolutionType.Video;

        public bool SolutionIsImage => SolutionType == SolutionType.Image;

        /// <summary>
        /// The selection is read live from the OptionGroup; the selection-based properties are
        /// re-announced here only when the OptionGroup reference itself is replaced.
        /// </summary>
        public Option SelectedOption => OptionGroup.SelectedOption;
        
        public string SelectedAnswer => SelectedOption?.OptionText;

        public OptionGroup OptionGroup
        {
            get => _optionGroup;
            set
            {
                if (Equals(_optionGroup, value))
                {
                    return;
                }

                _optionGroup = value;
                // A replaced group may carry a different selection, so every property derived from
                // it is refreshed.
                RaisePropertyChanged(()=>SelectedOption);
                RaisePropertyChanged(()=>SelectedAnswer);
                RaisePropertyChanged(()=>IsTrue);
                RaisePropertyChanged(()=>ResultBg);
                RaisePropertyChanged(()=>IsSolved);
                RaisePropertyChanged(()=>BackgroundColor);
                RaisePropertyChanged(()=>OptionGroup);
            }
        }
        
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
                RaisePropertyChanged(()=>OptionCount);
            }
        }

        /// <summary>
        /// A question counts as solved once any option is selected; IsTrue then compares the
        /// strings with ordinal, case-sensitive equality, so "c" against "C" is false.
        /// </summary>
        public bool IsSolved => SelectedOption != null;

        public bool IsTrue => IsSolved && CorrectAnswer == SelectedAnswer;
        public Color BackgroundColor
        {
            get
            {
                // Even numbers use the ExamOdd pair and odd numbers the ExamEven pair, with the
                // solved flag choosing between the plain and Null colors; question 4 unsolved
                // gives ExamNullOddColor.
                if (QuestionNumber % 2 == 0)
                {
                    return IsSolved ? AppColors.ExamOddColor : AppColors.ExamNullOddColor;   
                }
                
                return IsSolved ? AppColors.ExamEvenColor : AppColors.ExamNullEvenColor;
            }
        }
        
        public Color TextColor
        {
            get
            {
                // Any remainder other than 1 takes ExamEvenColor; in C# a negative odd number has
                // remainder -1, so it lands here as well.
                if (QuestionNumber % 2 != 1)
                {
                    return AppColors.ExamEvenColor;
                }
                return AppColors.ExamOddColor;
            }
        }

        /// <summary>
        /// Unsolved rows are beige; solved rows are green when the selection matches the correct
        /// answer and red otherwise.
        /// </summary>
        public Color ResultBg => IsSolved ? (IsTrue ? Color.Green : Color.Red) : Color.Beige;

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
        
        public ImageSource RowImage
        {
            get => _rowImage;
            set
            {
                if (Equals(_rowImage, value))
                {
                    return;
                }

                _rowImage = value;
                RaisePropertyChanged(()=>HasRowImage);
                RaisePropertyChanged(() => RowImage);
            }
        }

        public bool HasRowImage => RowImage != null;
    }
    
    /// <summary>
    /// Groups trial exams under one category id and name for display.
    /// </summary>
    public class TryingExamCategoryModel : MvxViewModel
    {
        private int _id;
        private string _name;
        private List<TryingExamModel> _exams;

        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged(()=>Id);
            }
        }
        
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(()=>Name);
            }
        }
        
        public List<TryingExamModel> Exams
        {
            get => _exams;
            set
            {
                // Equals on a List compares references, so assigning the same list instance after
                // changing its contents raises no notification.
                if (Equals(Exams, value))
                {
                    return;
                }

                _exams = value;
                RaisePropertyChanged(()=>Exams);
            }
        }
    }
}
