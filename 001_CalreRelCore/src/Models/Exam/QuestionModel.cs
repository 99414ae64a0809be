/*
 * Serves as the bindable model for one exam question. It stores identifiers, titles, image and
 * video links, the answer key and an option group, and exposes display values built from them.
 * Each setter ignores a value equal to the current one. Otherwise it raises change notifications
 * for its own property and for each computed property that reads it, so a bound view refreshes
 * derived text and colors without extra calls. The chosen option in the OptionGroup determines
 * IsSolved and IsTrue, which in turn set the result and row colors. The same object is also stored
 * in LiteDB, keyed by QuestionId, with the option group left out.
 */
using System;
using CalreRel.Core.VideoLibrary;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Options;
using LiteDB;
using MvvmCross.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Exam
{
    /// <summary>
    /// Derives from MvxViewModel for RaisePropertyChanged. The lambda overloads used throughout
    /// name the notified property in code, so renaming a property keeps its notifications in step.
    /// </summary>
    public class QuestionModel : MvxViewModel
    {
        #region Constructor

        /// <summary>
        /// Builds the OptionGroup from the same count, reveal flag and answer key passed here, then
        /// stores the key in CorrectAnswer. The group is created once here and is later replaced
        /// only through the OptionGroup setter. With the defaults, a question has 5 options, hides
        /// the correct answer and has no key.
        /// </summary>
        public QuestionModel(int optionsCount = 5, bool showCorrectAnswer = false, string correctAnswer = null)
        {
            // Sets the starting value of CurrentSolutionColor on the field directly, so no
            // notification fires for it during construction.
            _currentSolutionColor = AppColors.AccentColor;
            OptionsCount = optionsCount;
            OptionGroup = new OptionGroup(optionsCount, showCorrectAnswer, correctAnswer);
            CorrectAnswer = correctAnswer;
        }

        /// <summary>
        /// LiteDB reads a cached question back through this one; JSON keeps the one above.
        /// </summary>
        private QuestionModel() : this(5)
        {
        }

        #endregion Constructor

        #region Public Properties

        public int BookId
        {
            get => _bookId;
            set
            {
                if (_bookId == value)
                {
                    return;
                }
                _bookId = value;
                RaisePropertyChanged(() => BookId);
            }
        }
        public int TestId
        {
            get => _testId;
            set
            {
                if (_testId == value)
                {
                    return;
                }
                _testId = value;
                RaisePropertyChanged(() => TestId);
            }
        }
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
                // QTitle is built from SectionName, LessonName and QuestionNumber, so each of
                // those setters raises it too.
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
                RaisePropertyChanged(() => SectionId);
            }
        }

        /// <summary>
        /// Marks QuestionId as the LiteDB document key, so a cached question is stored and found
        /// under this id.
        /// </summary>
        [BsonId]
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
                // QuestionNumber feeds the number text, the title and both alternating colors, so
                // all four are raised before the property itself.
                RaisePropertyChanged(() => QuestionNumberTxt);
                RaisePropertyChanged(() => QTitle);
                RaisePropertyChanged(() => BackgroundColor);
                RaisePropertyChanged(() => TextColor);
                RaisePropertyChanged(() => QuestionNumber);
            }
        }
        public int Page
        {
            get => _page;
            set
            {
                if (_page == value)
                {
                    return;
                }
                _page = value;
                RaisePropertyChanged(() => Page);
            }
        }

        /// <summary>
        /// Example: QuestionNumber 7 gives "7 .Soru" here. With section "A" and lesson "B", QTitle
        /// gives "A - B - 7.Soru". Null or empty names still leave the dashes in place.
        /// </summary>
        public string QuestionNumberTxt => $"{QuestionNumber} .Soru";
        public string QTitle => $"{SectionName} - {LessonName} - {QuestionNumber}.Soru";

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                // Text shows the first letter of Title, so it is raised whenever Title changes.
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Takes only the first character of Title. An empty or
        /// null Title gives just a leading space before CorrectAnswerStr.
        /// </summary>
        public string Text => $"{(string.IsNullOrEmpty(Title) ? Title : Title.Substring(0, 1)) } {CorrectAnswerStr}";

        public string CorrectAnswer
        {
            get => _correctAnswer;
            set
            {
                if (string.Equals(_correctAnswer, value, StringComparison.Ordinal))
                {
                    return;
                }
                // The answer key feeds the suffix in Text, the correctness check and the result
                // color, so those are raised along with CorrectAnswerStr.
                _correctAnswer = value;
                RaisePropertyChanged(() => CorrectAnswerStr);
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
                if (!string.IsNullOrEmpty(CorrectAnswer))
                {
                    // Only a one-character key is shown: "C" becomes "- C". A longer key such as
                    // "AB", or a null or empty one, gives an empty string, which drops the suffix
                    // from Text.
                    return CorrectAnswer.Length > 1 ? "" : $"- {CorrectAnswer}";
                }
                return  "";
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
                // QuestionImageUrlApp prefixes this relative path with a fixed host, so both
                // derived values change with it.
                RaisePropertyChanged(() => HasQuestionImage);
                RaisePropertyChanged(() => QuestionImageUrlApp);
                RaisePropertyChanged(() => QuestionImageUrl);
            }
        }

        public bool HasQuestionImage => !String.IsNullOrEmpty(QuestionImageUrl);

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
                RaisePropertyChanged(() => HasSolution);
                RaisePropertyChanged(() => SolutionImageUrl);
            }
        }

        /// <summary>
        /// Creates a new UriVideoSource from VideoMp4Link on every read. The VideoMp4Link setter
        /// raises this property so a bound player picks up the new link.
        /// </summary>
        public UriVideoSource VideoUri => new UriVideoSource {Uri = VideoMp4Link};

        /// <summary>
        /// A solution counts only when the link matching SolutionType is present. For example, an
        /// image URL with SolutionType Video and no video link gives false. SolutionImageUrl,
        /// SolutionVideoLink and SolutionType each raise this when they change.
        /// </summary>
        public bool HasSolution => (!string.IsNullOrEmpty(SolutionImageUrl) && SolutionIsImage) ||
                                   (!string.IsNullOrEmpty(SolutionVideoLink) && SolutionIsVideo);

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
                RaisePropertyChanged(() => HasSolution);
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
                RaisePropertyChanged(() => SolutionIsVideo);
                RaisePropertyChanged(() => HasSolution);
                RaisePropertyChanged(() => SolutionIsImage);
                RaisePropertyChanged(() => SolutionType);
            }
        }

        public QuestionType QuestionType
        {
            get => _questionType;
            set
            {
                if (_questionType == value)
                {
                    return;
                }
                _questionType = value;
                RaisePropertyChanged(() => QuestionType);
            }
        }

        /// <summary>
        /// At most one of these two is true, since SolutionType holds a single value at a time.
        /// </summary>
        public bool SolutionIsVideo => SolutionType == SolutionType.Video;

        public bool SolutionIsImage => SolutionType == SolutionType.Image;

        /// <summary>
        /// Reads straight through to the current OptionGroup, so it reflects whatever that group
        /// holds at the moment of the read.
        /// </summary>
        public Option SelectedOption => OptionGroup.SelectedOption;

        /// <summary>
        /// Null when nothing is selected. IsTrue compares this text with CorrectAnswer.
        /// </summary>
        public string SelectedAnswer => SelectedOption?.OptionText;

        /// <summary>
        /// Left out of LiteDB storage. A question read from the cache therefore gets the
        /// five-option group built by the private constructor rather than any earlier selection.
        /// </summary>
        [BsonIgnore]
        public OptionGroup OptionGroup
        {
            get => _optionGroup;
            set
            {
                // Replacing the group changes every value that depends on the selection, so all of
                // them are raised here. These notifications fire only when the group reference
                // itself changes.
                if (Equals(_optionGroup, value))
                {
                    return;
                }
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

        /// <summary>
        /// Stored separately. Changing it later does not rebuild OptionGroup, which keeps the count
        /// it was created with.
        /// </summary>
        public int OptionsCount
        {
            get => _optionsCount;
            set
            {
                if (_optionsCount == value)
                {
                    return;
                }
                _optionsCount = value;
                RaisePropertyChanged(() => OptionsCount);
            }
        }

        public bool IsSolved => SelectedOption != null;

        /// <summary>
        /// Uses ordinal string equality between the key and the selected option's text. For
        /// example, key "B" with selected text "B" gives true, while "b" gives false.
        /// </summary>
        public bool IsTrue => IsSolved && CorrectAnswer == SelectedAnswer;

        public Color BackgroundColor
        {
            get
            {
                // Chooses by the parity of QuestionNumber and by whether an option is chosen.
                // Question 3 gives 3 % 2 = 1 and takes this branch, using ExamEvenColor when
                // solved and ExamNullEvenColor when not. Question 4 uses the Odd pair.
                if (QuestionNumber % 2 != 0)
                {
                    return IsSolved ? AppColors.ExamEvenColor : AppColors.ExamNullEvenColor;
                }

                return IsSolved ? AppColors.ExamOddColor : AppColors.ExamNullOddColor;
            }
        }

        public Color TextColor
        {
            get
            {
                // Question 3 gives 3 % 2 = 1 and returns ExamOddColor, while question 4 gives 0
                // and returns ExamEvenColor. The result depends only on the number, so only the
                // QuestionNumber setter raises it.
                if (QuestionNumber % 2 != 1)
                {
                    return AppColors.ExamEvenColor;
                }

                return AppColors.ExamOddColor;
            }
        }

        public Color ResultBg
        {
            get
            {
                // Beige while unanswered, then green for a correct selection and red for a wrong
                // one.
                if (IsSolved)
                {
                    return !IsTrue ? Color.Red : Color.Green;
                }

                return Color.Beige;
            }
        }
        /// <summary>
        /// Starts as AppColors.AccentColor from the constructor. Nothing else in this class changes
        /// it.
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

        /// <summary>
        /// Holds a command supplied from outside. This class never invokes it.
        /// </summary>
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
                RaisePropertyChanged(() => HasRowImage);
                RaisePropertyChanged(() => RowImage);
            }
        }

        /// <summary>
        /// Follows RowImage, so the RowImage setter raises it too.
        /// </summary>
        public bool HasRowImage => RowImage != null;

        /// <summary>
        /// Both app URLs prefix the stored relative path with the same fixed host. A null or empty
        /// path leaves just the host and a trailing slash.
        /// </summary>
        public string QuestionImageUrlApp => $"https://digital.publisher.example/{QuestionImageUrl}";

        public string RootQuestionImageUrl
        {
            get => _rootQuestionImageUrl;
            set
            {
                if (string.Equals(_rootQuestionImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                _rootQuestionImageUrl = value;
                RaisePropertyChanged(() => RootQuestionImageUrlApp);
                RaisePropertyChanged(() => RootQuestionImageUrl);
            }
        }

        public string RootQuestionImageUrlApp => $"https://digital.publisher.example/{RootQuestionImageUrl}";

        /// <summary>
        /// HasRoot and HasImage are plain stored flags, not derived from RootQuestionImageUrl or
        /// QuestionImageUrl as HasQuestionImage is, so they can disagree with those URLs.
        /// </summary>
        public bool HasRoot
        {
            get => _hasRoot;
            set
            {
                if (_hasRoot == value)
                {
                    return;
                }
                _hasRoot = value;
                RaisePropertyChanged(() => HasRoot);
            }
        }

        public bool HasImage
        {
            get => _hasImage;
            set
            {
                if (_hasImage == value)
                {
                    return;
                }
                _hasImage = value;
                RaisePropertyChanged(() => HasImage);
            }
        }


        public double? Point
        {
            get => _point;
            set
            {
                // Equals handles null on either side. Moving between null and a score raises a
                // change, while two nulls do not.
                if (Equals(_point, value))
                {
                    return;
                }
                _point = value;
                RaisePropertyChanged(() => Point);
            }
        }

        #endregion Public Properties

        #region Fields
        private Color _currentSolutionColor;
        private ImageSource _rowImage;
        /// <summary>
        /// Backing fields for the notifying properties above. Assigning them directly skips change
        /// notifications, so bound views would not refresh.
        /// </summary>
        private int _bookId,
            _testId,
            _lessonId,
            _sectionId,
            _questionId,
            _questionNumber,
            _optionsCount,
            _page;

        private QuestionType _questionType;
        private string _title,
            _correctAnswer,
            _questionImageUrl,
            _solutionImageUrl,
            _solutionVideoLink,
            _videoMp4Link,
            _lessonName,
            _sectionName,
            _rootQuestionImageUrl;
        private bool _hasRoot, _hasImage;
        private SolutionType _solutionType;
        private OptionGroup _optionGroup;
        private ICommand _solutionSelectedCommand;
        private double? _point;
        #endregion Fiedls
    }
}
