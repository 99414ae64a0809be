/*
 * Represents one assigned test as a bindable view model. It carries identity and book data, the
 * question list with the counts and progress derived from it, and the state that decides whether
 * the test can be opened and what its start button says. Setters skip unchanged values and raise
 * the derived properties that read them. An "optionselected" message makes the model re-announce
 * Progress and SolvedQuestionCount. Changes inside the Timer object are not observed, so code that
 * drives the timer calls TimerStatusChange to refresh IsBlocked and StartButtonText.
 */
using CalreRel.Core.Enums;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using CalreRel.Core.Controls;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.ViewModels;
using CalreRel.Core.Models.Books;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Test
{
    public class TestModel : BaseViewModel
    {
        public TestModel()
        {
            // Each constructed TestModel subscribes with itself as the subscriber, and the handler
            // ignores the message contents, so every instance re-raises on every "optionselected"
            // message. Only Progress and SolvedQuestionCount are raised here; the other counts
            // refresh through the Questions setter.
            MessagingCenter.Subscribe(this, "optionselected",
            (OptionSelectedMessage sender) =>
            {
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => SolvedQuestionCount);
            });
        }


        BookModel book;
        public BookModel Book
        {
            get => book;
            set
            {
                if (Equals(book, value))
                {
                    return;
                }

                book = value;
                RaisePropertyChanged(nameof(Book));
            }
        }

        string title;
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                RaisePropertyChanged(nameof(TitleWithPageNo));
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Puts the start page after a fixed label, so Title "Deneme" with page 12 gives "Deneme
        /// Sayfa :12", and a null StartPageNumber leaves the number blank. EndPageNumber is not
        /// used here, which is why its setter raises only its own name.
        /// </summary>
        public string TitleWithPageNo { get => $"{Title} Sayfa :{StartPageNumber}"; }

        int? startPageNumber;
        public int? StartPageNumber
        {
            get => startPageNumber;
            set
            {
                // The comparison goes through the property, which returns the field, so nullable
                // equality applies: null equals null, and null differs from any number.
                if (StartPageNumber == value)
                {
                    return;
                }

                startPageNumber = value;
                RaisePropertyChanged(nameof(TitleWithPageNo));
                RaisePropertyChanged(nameof(StartPageNumber));
            }
        }

        int? endPageNumber;
        public int? EndPageNumber
        {
            get => endPageNumber;
            set
            {
                if (EndPageNumber == value)
                {
                    return;
                }

                endPageNumber = value;
                RaisePropertyChanged(nameof(EndPageNumber));
            }
        }


        int id;
        public int Id
        {
            get => id;
            set
            {
                if (id == value)
                {
                    return;
                }

                id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        int assignmentId;
        public int AssignmentId
        {
            get => assignmentId;
            set
            {
                if (assignmentId == value)
                {
                    return;
                }

                assignmentId = value;
                RaisePropertyChanged(nameof(AssignmentId));
            }
        }

        int studentId;
        public int StudentId
        {
            get => studentId;
            set
            {
                if (studentId == value)
                {
                    return;
                }

                studentId = value;
                RaisePropertyChanged(nameof(StudentId));
            }
        }

        int? testResultId;
        public int? TestResultId
        {
            get => testResultId;
            set
            {
                if (TestResultId == value)
                {
                    return;
                }

                testResultId = value;
                // A null TestResultId means unsolved. Setting any id marks the test solved, which
                // changes IsBlocked and StartButtonText, so those are raised too.
                RaisePropertyChanged(nameof(IsSolved));
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(StartButtonText));
                RaisePropertyChanged(nameof(TestResultId));
            }
        }

        int bookId;
        public int BookId
        {
            get => bookId;
            set
            {
                if (bookId == value)
                {
                    return;
                }

                bookId = value;
                RaisePropertyChanged(nameof(BookId));
            }
        }

        int choiceCount;
        public int ChoiceCount
        {
            get => choiceCount;
            set
            {
                if (choiceCount == value)
                {
                    return;
                }

                choiceCount = value;
                RaisePropertyChanged(nameof(ChoiceCount));
            }
        }

        string uniqueId;
        public string UniqueId
        {
            get => uniqueId;
            set
            {
                if (string.Equals(uniqueId, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                uniqueId = value;
                RaisePropertyChanged(nameof(UniqueId));
            }
        }

        string coverImageUrl;
        public string CoverImageUrl
        {
            get => coverImageUrl;
            set
            {
                if (string.Equals(coverImageUrl, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                coverImageUrl = value;
                RaisePropertyChanged(nameof(CoverImageUrl));
            }
        }

        string info;
        public string Info
        {
            get => info;
            set
            {
                if (string.Equals(info, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                info = value;
                RaisePropertyChanged(nameof(Info));
            }
        }

        /// <summary>
        /// The test is blocked when it is solved, when no timer is set, when a time-limited test
        /// has run out of time, or when the timer is inactive. IsMobilOptik overrides all of these
        /// and leaves the test unblocked. Timer == null is tested first, so short-circuiting skips
        /// the later Timer reads when there is no timer. Example: an active timer, unsolved, not
        /// time-limited, IsMobilOptik false gives false.
        /// </summary>
        public bool IsBlocked => (IsSolved || Timer == null || (IsTimeLimited && Timer.TimeIsUp) || !Timer.TimerIsActive) && !IsMobilOptik;

        public bool IsSolved => TestResultId != null;

        bool hasAnySolution;
        public bool HasAnySolution
        {
            get => hasAnySolution;
            set
            {
                if (hasAnySolution == value)
                {
                    return;
                }
                hasAnySolution = value;
                // SolutionsOrAnswersStr picks its label from this flag, so it is raised with it.
                RaisePropertyChanged(nameof(SolutionsOrAnswersStr));
                RaisePropertyChanged(nameof(HasAnySolution));
            }
        }
        public string SolutionsOrAnswersStr { get => HasAnySolution ? "Çözümler" : "Cevaplar"; }

        List<QuestionModel> questions;
        public List<QuestionModel> Questions
        {
            get => questions;
            set
            {
                // List does not override Equals, so this compares references. Changing the current
                // list in place and assigning it again raises nothing; the counts refresh only
                // when a different list instance is assigned.
                if (Equals(questions, value))
                {
                    return;
                }

                questions = value;
                RaisePropertyChanged(nameof(QuestionCount));
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(SolvedQuestionCount));
                RaisePropertyChanged(nameof(NullAnswerCount));
                RaisePropertyChanged(nameof(CorrectAnswerCount));
                RaisePropertyChanged(nameof(WrongAnswerCount));
                RaisePropertyChanged(nameof(Questions));
            }
        }

        bool isTimeLimited;
        public bool IsTimeLimited
        {
            get => isTimeLimited;
            set
            {
                if (isTimeLimited == value)
                {
                    return;
                }

                isTimeLimited = value;
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(IsTimeLimited));
            }
        }

        TimeSpan duration;
        public TimeSpan Duration
        {
            get => duration;
            set
            {
                // Only Duration is raised, because IsBlocked reads Timer.TimeIsUp rather than this
                // value.
                if (TimeSpan.Equals(duration, value))
                {
                    return;
                }

                duration = value;
                RaisePropertyChanged(nameof(Duration));
            }
        }

        /// <summary>
        /// Each count enumerates Questions again on every read and falls back to 0 when Questions
        /// is null.
        /// </summary>
        public int QuestionCount => Questions?.Count ?? 0;

        public int SolvedQuestionCount => Questions?.Count(c => c.IsSolved) ?? 0;

        public int NullAnswerCount => Questions?.Count(c => !c.IsSolved) ?? 0;

        /// <summary>
        /// This count checks IsTrue alone, while WrongAnswerCount also requires IsSolved; how those
        /// two flags relate is decided by QuestionModel.
        /// </summary>
        public int CorrectAnswerCount => Questions?.Count(c => c.IsTrue) ?? 0;

        public int WrongAnswerCount => Questions?.Count(c => c.IsSolved && !c.IsTrue) ?? 0;

        /// <summary>
        /// The solved fraction runs from 0 to 1 and is guarded against division by zero: 5 solved
        /// out of 20 gives 0.25, and an empty or null list gives 0.
        /// </summary>
        public double Progress => QuestionCount == 0 ? 0 : (double)SolvedQuestionCount / QuestionCount;

        bool answerIsOpen;
        public bool AnswerIsOpen
        {
            get => answerIsOpen;
            set
            {
                if (answerIsOpen == value)
                {
                    return;
                }
                answerIsOpen = value;
                RaisePropertyChanged(nameof(AnswerIsOpen));
            }
        }

        ICommand openTestOpticalFormCommand;
        public ICommand OpenTestOpticalFormCommand
        {
            get => openTestOpticalFormCommand;
            set
            {
                if (Equals(openTestOpticalFormCommand, value))
                {
                    return;
                }

                openTestOpticalFormCommand = value;
                RaisePropertyChanged(nameof(OpenTestOpticalFormCommand));
            }
        }

        ICommand openTestDetailCommand;
        public ICommand OpenTestDetailCommand
        {
            get => openTestDetailCommand;
            set
            {
                if (Equals(openTestDetailCommand, value))
                {
                    return;
                }

                openTestDetailCommand = value;
                RaisePropertyChanged(nameof(OpenTestDetailCommand));
            }
        }

        ICommand openTestResultCommand;
        public ICommand OpenTestResultCommand
        {
            get => openTestResultCommand;
            set
            {
                if (Equals(openTestResultCommand, value))
                {
                    return;
                }

                openTestResultCommand = value;
                RaisePropertyChanged(nameof(OpenTestResultCommand));
            }
        }

        TimerControl timer;
        public TimerControl Timer
        {
            get => timer;
            set
            {
                if (Equals(timer, value))
                {
                    return;
                }

                timer = value;
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(StartButtonText));
                RaisePropertyChanged(nameof(Timer));
            }
        }

        /// <summary>
        /// Call whenever the timer's state changes, because IsBlocked and StartButtonText read
        /// Timer state and nothing here listens to the Timer itself.
        /// </summary>
        public void TimerStatusChange()
        {
            RaisePropertyChanged(() => IsBlocked);
            RaisePropertyChanged(() => StartButtonText);
        }

        bool isMobilOptik;
        public bool IsMobilOptik
        {
            get => isMobilOptik;
            set
            {
                if (isMobilOptik == value)
                {
                    return;
                }

                isMobilOptik = value;
                // IsMobilOptik is the last term of IsBlocked and, when true, forces it to false,
                // so IsBlocked is raised with it.
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(IsMobilOptik));
            }
        }

        public string StartButtonText
        {
            get
            {
                // A solved test always shows the completed text. An unsolved test shows the start
                // text when there is no timer or the timer status is Start, and the continue text
                // for any other status.
                if (!IsSolved)
                {
                    if (Timer != null)
                    {
                        if (Timer.TimerStatus == TimerStatusEnum.Start)
                        {
                            return "Teste Başla";
                        }
                        return "Devam Et";
                    }
                    return "Teste Başla";
                }
                return "Test Tamamlandı";
            }
        }

    }
}
