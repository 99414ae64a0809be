/*
 * Represents one test within a book for binding: its identity, title and page range, question
 * list, timing settings, result id and the commands that open its screens. Each stored property
 * skips equal values, stores the new one, and raises notifications for itself and for every
 * computed property built on it. The question statistics and Progress are recomputed from
 * Questions on every read. IsBlocked is computed from the result id, the timer and IsMobilOptik.
 * Outside the setters, a MessagingCenter subscription refreshes Progress and SolvedQuestionCount,
 * and TimerStatusChange re-announces IsBlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CalreRel.Core.Controls;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Test
{
    public class TestModel : BaseViewModel
    {
        private Books.BookModel _book;
        private string _title;
        private int? _startPageNumber;
        private int? _endPageNumber;
        private int _id;
        private int? _testResultId;
        private int _bookId;
        private int _choiceCount;
        private string _uniqueId;
        private string _coverImageUrl;
        private string _info;
        private bool _hasAnySolution;
        private List<QuestionModel> _questions;
        private bool _isTimeLimited;
        private TimeSpan _duration;
        private bool _answerIsOpen;
        private ICommand _openTestOpticalFormCommand;
        private ICommand _openTestDetailCommand;
        private ICommand _openTestResultCommand;
        private TimerControl _timer;
        private bool _isMobilOptik;

        public TestModel()
        {
            // Subscribes this instance to "optionselected" messages whose sender is an
            // OptionSelectedMessage. The callback ignores the sender, so every such message
            // re-announces Progress and SolvedQuestionCount. NullAnswerCount, CorrectAnswerCount
            // and WrongAnswerCount are not refreshed here; they only update when Questions is
            // replaced.
            MessagingCenter.Subscribe<OptionSelectedMessage>(this, "optionselected", sender =>
            {
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => SolvedQuestionCount);
            });
        }

        #region Base

        public Books.BookModel Book
        {
            get => _book;
            set
            {
                if (Equals(_book, value))
                {
                    return;
                }

                _book = value;
                RaisePropertyChanged(() => Book);
            }
        }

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
                // TitleWithPageNo embeds the title, so it is re-announced together with it.
                RaisePropertyChanged(() => TitleWithPageNo);
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Both Title and StartPageNumber raise this. "Fractions" with page 12 gives "Fractions
        /// Sayfa :12", and a null page number interpolates as empty, giving "Fractions Sayfa :".
        /// </summary>
        public string TitleWithPageNo => $"{Title} Sayfa :{StartPageNumber}";

        public int? StartPageNumber
        {
            get => _startPageNumber;
            set
            {
                // Lifted nullable equality treats null and null as equal but null and 5 as
                // different, so clearing a set page number notifies.
                if (_startPageNumber == value)
                {
                    return;
                }

                _startPageNumber = value;
                RaisePropertyChanged(() => TitleWithPageNo);
                RaisePropertyChanged(() => StartPageNumber);
            }
        }

        public int? EndPageNumber
        {
            get => _endPageNumber;
            set
            {
                if (_endPageNumber == value)
                {
                    return;
                }

                _endPageNumber = value;
                RaisePropertyChanged(() => EndPageNumber);
            }
        }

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
                RaisePropertyChanged(() => Id);
            }
        }

        public int? TestResultId
        {
            get => _testResultId;
            set
            {
                if (_testResultId == value)
                {
                    return;
                }

                _testResultId = value;
                // IsSolved is true whenever a result id exists, and IsBlocked depends on IsSolved,
                // so both are re-announced along with the id.
                RaisePropertyChanged(() => IsSolved);
                RaisePropertyChanged(() => IsBlocked);
                RaisePropertyChanged(() => TestResultId);
            }
        }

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

        public int ChoiceCount
        {
            get => _choiceCount;
            set
            {
                if (_choiceCount == value)
                {
                    return;
                }

                _choiceCount = value;
                RaisePropertyChanged(() => ChoiceCount);
            }
        }

        public string UniqueId
        {
            get => _uniqueId;
            set
            {
                if (string.Equals(_uniqueId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _uniqueId = value;
                RaisePropertyChanged(() => UniqueId);
            }
        }

        public string CoverImageUrl
        {
            get => _coverImageUrl;
            set
            {
                if (string.Equals(_coverImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _coverImageUrl = value;
                RaisePropertyChanged(() => CoverImageUrl);
            }
        }

        public string Info
        {
            get => _info;
            set
            {
                if (string.Equals(_info, value, StringComparison.Ordinal))
                {
                    return;
                }

                _info = value;
                RaisePropertyChanged(() => Info);
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (IsSolved or no timer or
        /// (time-limited and time up) or timer inactive) and not IsMobilOptik. The null check runs
        /// before Timer is dereferenced. When IsMobilOptik is true the result is always false. An
        /// unsolved test with an active timer that is not time-limited is not blocked; make it
        /// time-limited with time up and it becomes blocked.
        /// </summary>
        public bool IsBlocked => (IsSolved || Timer == null || (IsTimeLimited && Timer.TimeIsUp || !Timer.TimerIsActive)) && !IsMobilOptik;

        public bool IsSolved => TestResultId.HasValue;

        public bool HasAnySolution
        {
            get => _hasAnySolution;
            set
            {
                if (_hasAnySolution == value)
                {
                    return;
                }

                _hasAnySolution = value;
                RaisePropertyChanged(() => SolutionsOrAnswersStr);
                RaisePropertyChanged(() => HasAnySolution);
            }
        }

        /// <summary>
        /// Chooses between two fixed labels based on HasAnySolution, whose setter raises this.
        /// </summary>
        public string SolutionsOrAnswersStr => HasAnySolution ? "Çözümler" : "Cevaplar";

        public List<QuestionModel> Questions
        {
            get => _questions;
            set
            {
                // List<T> does not override Equals, so this compares references. Changing the
                // current list in place raises nothing, and only assigning a different list
                // refreshes the counts.
                if (Equals(_questions, value))
                {
                    return;
                }

                _questions = value;
                RaisePropertyChanged(() => QuestionCount);
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => SolvedQuestionCount);
                RaisePropertyChanged(() => NullAnswerCount);
                RaisePropertyChanged(() => CorrectAnswerCount);
                RaisePropertyChanged(() => WrongAnswerCount);
                RaisePropertyChanged(() => Questions);
            }
        }

        public bool IsTimeLimited
        {
            get => _isTimeLimited;
            set
            {
                if (_isTimeLimited == value)
                {
                    return;
                }

                _isTimeLimited = value;
                // IsTimeLimited feeds the time-up branch of IsBlocked.
                RaisePropertyChanged(() => IsBlocked);
                RaisePropertyChanged(() => IsTimeLimited);
            }
        }

        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                // TimeSpan equality compares ticks, so an identical duration raises nothing.
                if (TimeSpan.Equals(_duration, value))
                {
                    return;
                }

                _duration = value;
                RaisePropertyChanged(() => Duration);
            }
        }

        /// <summary>
        /// Every statistic reads Questions directly, so Questions must be set before any of them is
        /// read; with no list these reads throw.
        /// </summary>
        public int QuestionCount => Questions.Count;

        public int SolvedQuestionCount => Questions.Count(c => c.IsSolved);

        /// <summary>
        /// Every question is either solved or not, so NullAnswerCount and SolvedQuestionCount
        /// always add up to QuestionCount.
        /// </summary>
        public int NullAnswerCount => Questions.Count(c => !c.IsSolved);
        
        /// <summary>
        /// CorrectAnswerCount checks IsTrue alone, while WrongAnswerCount also requires IsSolved.
        /// With 10 questions, 7 solved and 5 of those true, the counts are 5 correct, 2 wrong and 3
        /// unanswered.
        /// </summary>
        public int CorrectAnswerCount => Questions.Count(c => c.IsTrue);

        public int WrongAnswerCount => Questions.Count(c => c.IsSolved && !c.IsTrue);

        /// <summary>
        /// The cast forces floating-point division, so 3 solved out of 12 gives 0.25 rather than
        /// integer 0. An empty list gives 0/0.0, which is NaN.
        /// </summary>
        public double Progress => SolvedQuestionCount / (double) QuestionCount;

        public bool AnswerIsOpen
        {
            get => _answerIsOpen;
            set
            {
                if (_answerIsOpen == value)
                {
                    return;
                }

                _answerIsOpen = value;
                RaisePropertyChanged(() => AnswerIsOpen);
            }
        }

        public ICommand OpenTestOpticalFormCommand
        {
            get => _openTestOpticalFormCommand;
            set
            {
                if (Equals(_openTestOpticalFormCommand, value))
                {
                    return;
                }

                _openTestOpticalFormCommand = value;
                RaisePropertyChanged(() => OpenTestOpticalFormCommand);
            }
        }

        public ICommand OpenTestDetailCommand
        {
            get => _openTestDetailCommand;
            set
            {
                if (Equals(_openTestDetailCommand, value))
                {
                    return;
                }

                _openTestDetailCommand = value;
                RaisePropertyChanged(() => OpenTestDetailCommand);
            }
        }

        public ICommand OpenTestResultCommand
        {
            get => _openTestResultCommand;
            set
            {
                if (Equals(_openTestResultCommand, value))
                {
                    return;
                }

                _openTestResultCommand = value;
                RaisePropertyChanged(() => OpenTestResultCommand);
            }
        }

        public TimerControl Timer
        {
            get => _timer;
            set
            {
                if (Equals(_timer, value))
                {
                    return;
                }

                _timer = value;
                // IsBlocked checks the timer for null and reads its state, so replacing the timer
                // re-announces it.
                RaisePropertyChanged(() => IsBlocked);
                RaisePropertyChanged(() => Timer);
            }
        }

        public bool IsMobilOptik
        {
            get => _isMobilOptik;
            set
            {
                if (_isMobilOptik == value)
                {
                    return;
                }

                _isMobilOptik = value;
                // IsMobilOptik overrides every other condition in IsBlocked, so changing it
                // re-announces IsBlocked.
                RaisePropertyChanged(() => IsBlocked);
                RaisePropertyChanged(() => IsMobilOptik);
            }
        }

        #endregion

        /// <summary>
        /// IsBlocked reads TimeIsUp and TimerIsActive from the timer, but the Timer setter only
        /// notifies when a different timer is assigned. This method re-announces IsBlocked so
        /// bindings re-read it after the timer's own state changes.
        /// </summary>
        public void TimerStatusChange()
        {
            RaisePropertyChanged(() => IsBlocked);
        }
    }
}
