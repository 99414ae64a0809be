/*
 * Holds the bindable state of one trial exam for list and detail screens: its identity, cover,
 * sections, related exams, date window and timer. Every setter ignores an equal value. Otherwise
 * it raises its own change plus the changes of the computed properties that read it, such as
 * Title, IsBlocked, ExamStartEndDateText and the related-exam flags. The constructor starts a
 * one-second platform timer that runs ExamDateCalculator, which compares the clock with StartDate
 * and EndDate to drive IsActive, ExamDateInfo and StartOrResultText until it returns false.
 * IsBlocked combines the solved state, the attached TimerControl and IsMobilOptik, and ClearAll
 * stops that timer and clears every chosen option across Sections.
 */
using CalreRel.Core.Controls;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Options;
using CalreRel.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamModel: BaseViewModel
    {
        private string _tryngExamName;
        private string _examCategory;
        private int _tryingExamId;
        private int _tryingExamCategoryId;
        private int _choiceCount;
        private string _uniqueId;
        private BookLetType _bookLetType;
        private byte[] _tryingExamCoverImage;
        private string _coverImageUrl;
        private string _info;
        private bool _isSolved;
        private bool _timeIsUp;
        private bool _isTimeLimited;
        private int? _tryingExamResultId;
        private TimeSpan _examDuration;
        private bool _isDownloadable;
        private string _downloadUrl;
        private int? _relatedExamId;
        private string _relatedExamName;
        private string _relatedExamImageUrl;
        private RelatedExamResultModel _relatedExamResult;
        private List<RelatedExamResultModel> _selectableRelatedExamResultList;
        private List<TryingExamSectionModel> _sections;
        private List<ScoreTypeModel> _scoreTypes;
        private bool _isHaveSpecialDate;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _isMobilOptik;
        private string _startOrResultText;
        private bool _isActive;
        private string _examDateInfo;
        private ICommand _examSelectedCommand;
        /// <summary>
        /// Shared TimerControl. Its TimeIsUp and TimerIsActive feed IsBlocked, and ClearAll stops
        /// it.
        /// </summary>
        private TimerControl _timer;

        public TryingExamModel()
        {
            // Device.StartTimer first calls ExamDateCalculator after one second, then repeats
            // every second while the callback returns true. Values assigned in an object
            // initializer right after construction are therefore what the first tick reads.
            Device.StartTimer(TimeSpan.FromSeconds(1), ExamDateCalculator);
            // Uses whatever IsSolved holds at construction. After that, this text is refreshed
            // by the IsSolved setter and by ExamDateCalculator while the exam is active.
            StartOrResultText = IsSolved ? T("examdetailviewmodel_button_myresult") : T("examdetailviewmodel_button_startexam");
        }

        /// <summary>
        /// Also raises Title, because Title is built from this name.
        /// </summary>
        public string TryingExamName
        {
            get => _tryngExamName;
            set
            {
                if (string.Equals(_tryngExamName, value, StringComparison.Ordinal))
                    return;
                _tryngExamName = value;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(TryingExamName));
            }
        }

        public string ExamCategory
        {
            get => _examCategory;
            set
            {
                if (string.Equals(_examCategory, value, StringComparison.Ordinal))
                    return;
                _examCategory = value;
                RaisePropertyChanged(nameof(ExamCategory));
            }
        }

        public int TryingExamId
        {
            get => _tryingExamId;
            set
            {
                if (_tryingExamId == value)
                    return;
                _tryingExamId = value;
                RaisePropertyChanged(nameof(TryingExamId));
            }
        }

        public int TryingExamCategoryId
        {
            get => _tryingExamCategoryId;
            set
            {
                if (_tryingExamCategoryId == value)
                    return;
                _tryingExamCategoryId = value;
                RaisePropertyChanged(nameof(TryingExamCategoryId));
            }
        }

        public int ChoiceCount
        {
            get => _choiceCount;
            set
            {
                if (_choiceCount == value)
                    return;
                _choiceCount = value;
                RaisePropertyChanged(nameof(ChoiceCount));
            }
        }

        public string UniqueId
        {
            get => _uniqueId;
            set
            {
                if (string.Equals(_uniqueId, value, StringComparison.Ordinal))
                    return;
                _uniqueId = value;
                RaisePropertyChanged(nameof(UniqueId));
            }
        }

        public BookLetType BookLetType
        {
            get => _bookLetType;
            set
            {
                if (_bookLetType == value)
                    return;
                _bookLetType = value;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(BookLetType));
            }
        }

        /// <summary>
        /// Joins the name and the enum member name of BookLetType with " - ". string.Concat treats
        /// a null name as empty, giving " - " followed by the booklet type.
        /// </summary>
        public string Title =>
            string.Concat(TryingExamName, " - ", BookLetType.ToString());

        public byte[] TryingExamCoverImage
        {
            get => _tryingExamCoverImage;
            set
            {
                // Equals on arrays compares references. Assigning a new array with the same bytes
                // still raises a change, and editing the current array in place raises none.
                if (Equals(_tryingExamCoverImage, value))
                    return;
                _tryingExamCoverImage = value;
                RaisePropertyChanged(nameof(TryingExamCoverImage));
            }
        }

        public string CoverImageUrl
        {
            get => _coverImageUrl;
            set
            {
                if (string.Equals(_coverImageUrl, value, StringComparison.Ordinal))
                    return;
                _coverImageUrl = value;
                RaisePropertyChanged(nameof(CoverImageUrl));
            }
        }

        public string Info
        {
            get => _info;
            set
            {
                if (string.Equals(_info, value, StringComparison.Ordinal))
                    return;
                _info = value;
                RaisePropertyChanged(nameof(Info));
            }
        }

        /// <summary>
        /// Never true while IsMobilOptik is set. Otherwise it is true when solved, when no timer is
        /// attached, when a time-limited exam's timer reports time up, or when the timer is
        /// inactive. The null check comes before the Timer member reads, so || short-circuiting
        /// keeps them from running with no timer. Example: IsSolved false, an active timer,
        /// IsTimeLimited false and IsMobilOptik false give false.
        /// </summary>
        public bool IsBlocked => (IsSolved || Timer == null || (IsTimeLimited && Timer.TimeIsUp) || !Timer.TimerIsActive) && !IsMobilOptik;

        public bool IsSolved
        {
            get => _isSolved;
            set
            {
                if (_isSolved == value)
                    return;
                _isSolved = value;
                // Keeps StartOrResultText in step with the solved state: the result label when
                // solved, the start label otherwise. ExamDateCalculator may later append the
                // remaining time to the start label.
                StartOrResultText = _isSolved ? T("examdetailviewmodel_button_myresult") : T("examdetailviewmodel_button_startexam");
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(IsSolved));
            }
        }

        /// <summary>
        /// Stored only for binding. IsBlocked reads Timer.TimeIsUp rather than this value, so this
        /// setter raises nothing else.
        /// </summary>
        public bool TimeIsUp
        {
            get => _timeIsUp;
            set
            {
                if (_timeIsUp == value)
                    return;
                _timeIsUp = value;
                RaisePropertyChanged(nameof(TimeIsUp));
            }
        }

        /// <summary>
        /// Raises IsBlocked because this flag decides whether Timer.TimeIsUp counts toward
        /// blocking.
        /// </summary>
        public bool IsTimeLimited
        {
            get => _isTimeLimited;
            set
            {
                if (_isTimeLimited == value)
                    return;
                _isTimeLimited = value;
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(IsTimeLimited));
            }
        }

        public int? TryingExamResultId
        {
            get => _tryingExamResultId;
            set
            {
                if (Nullable.Equals(_tryingExamResultId, value))
                    return;
                _tryingExamResultId = value;
                RaisePropertyChanged(nameof(TryingExamResultId));
            }
        }

        /// <summary>
        /// Also raises ExamDurationText, which formats this value.
        /// </summary>
        public TimeSpan ExamDuration
        {
            get => _examDuration;
            set
            {
                if (TimeSpan.Equals(_examDuration, value))
                    return;
                _examDuration = value;
                RaisePropertyChanged(nameof(ExamDurationText));
                RaisePropertyChanged(nameof(ExamDuration));
            }
        }

        public bool IsDownloadable
        {
            get => _isDownloadable;
            set
            {
                if (_isDownloadable == value)
                    return;
                _isDownloadable = value;
                RaisePropertyChanged(nameof(IsDownloadable));
            }
        }

        public string DownloadUrl
        {
            get => _downloadUrl;
            set
            {
                if (string.Equals(_downloadUrl, value, StringComparison.Ordinal))
                    return;
                _downloadUrl = value;
                RaisePropertyChanged(nameof(DownloadUrl));
            }
        }

        /// <summary>
        /// HasRelatedExam and HasRelatedExamOrRelatedExamList both read this id, so both are
        /// raised.
        /// </summary>
        public int? RelatedExamId
        {
            get => _relatedExamId;
            set
            {
                if (Nullable.Equals(_relatedExamId, value))
                    return;
                _relatedExamId = value;
                RaisePropertyChanged(nameof(HasRelatedExam));
                RaisePropertyChanged(nameof(HasRelatedExamOrRelatedExamList));
                RaisePropertyChanged(nameof(RelatedExamId));
            }
        }

        public string RelatedExamName
        {
            get => _relatedExamName;
            set
            {
                if (string.Equals(_relatedExamName, value, StringComparison.Ordinal))
                    return;
                _relatedExamName = value;
                RaisePropertyChanged(nameof(RelatedExamName));
            }
        }

        public string RelatedExamImageUrl
        {
            get => _relatedExamImageUrl;
            set
            {
                if (string.Equals(_relatedExamImageUrl, value, StringComparison.Ordinal))
                    return;
                _relatedExamImageUrl = value;
                RaisePropertyChanged(nameof(RelatedExamImageUrl));
            }
        }

        /// <summary>
        /// RelatedExamIsSolved reports whether any result is assigned, so it is raised here too.
        /// </summary>
        public RelatedExamResultModel RelatedExamResultModel
        {
            get => _relatedExamResult;
            set
            {
                if (Equals(_relatedExamResult, value))
                    return;
                _relatedExamResult = value;
                RaisePropertyChanged(nameof(RelatedExamIsSolved));
                RaisePropertyChanged(nameof(RelatedExamResultModel));
            }
        }
        /// <summary>
        /// Birden fazla Sınav olduğunda kullanıcı hangi sınavı çözmek istediğini seçecek.
        /// Bu list o sınavları tutuyor.
        /// </summary>
        public List<RelatedExamResultModel> SelectableRelatedExamResultList
        {
            get => _selectableRelatedExamResultList;
            set
            {
                // Compared by reference. Adding or removing items in the current list raises
                // nothing, so HasRelatedExamOrRelatedExamList updates only when a new list is
                // assigned.
                if (Equals(_selectableRelatedExamResultList, value))
                    return;
                _selectableRelatedExamResultList = value;
                RaisePropertyChanged(nameof(HasRelatedExamOrRelatedExamList));
                RaisePropertyChanged(nameof(SelectableRelatedExamResultList));
            }
        }

        public List<TryingExamSectionModel> Sections
        {
            get => _sections;
            set
            {
                // Reference comparison, as with the related-exam list: changing the contents of
                // the current list raises no change.
                if (Equals(_sections, value))
                    return;
                _sections = value;
                RaisePropertyChanged(nameof(Sections));
            }
        }

        public List<ScoreTypeModel> ScoreTypes
        {
            get => _scoreTypes;
            set
            {
                if (Equals(_scoreTypes, value))
                    return;
                _scoreTypes = value;
                RaisePropertyChanged(nameof(ScoreTypes));
            }
        }

        /// <summary>
        /// Together with StartDate and EndDate, this decides whether ExamDateCalculator counts down
        /// at all. Without it, the first tick sets IsActive true and stops the timer.
        /// </summary>
        public bool IsHaveSpecialDate
        {
            get => _isHaveSpecialDate;
            set
            {
                if (_isHaveSpecialDate == value)
                    return;
                _isHaveSpecialDate = value;
                RaisePropertyChanged(nameof(ExamStartEndDateText));
                RaisePropertyChanged(nameof(IsHaveSpecialDate));
            }
        }

        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                if (Nullable.Equals(_startDate, value))
                    return;
                _startDate = value;
                RaisePropertyChanged(nameof(ExamStartEndDateText));
                RaisePropertyChanged(nameof(StartDate));
            }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                if (Nullable.Equals(_endDate, value))
                    return;
                _endDate = value;
                RaisePropertyChanged(nameof(ExamStartEndDateText));
                RaisePropertyChanged(nameof(EndDate));
            }
        }

        /// <summary>
        /// When set, this forces IsBlocked to false whatever the solved or timer state.
        /// </summary>
        public bool IsMobilOptik
        {
            get => _isMobilOptik;
            set
            {
                if (_isMobilOptik == value)
                    return;
                _isMobilOptik = value;
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(IsMobilOptik));
            }
        }

        public string StartOrResultText
        {
            get => _startOrResultText;
            set
            {
                // ExamDateCalculator reassigns this text every second while the exam is active.
                // The ordinal check skips SetProperty when the text has not changed.
                if (string.Equals(_startOrResultText, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _startOrResultText, value);
            }
        }

        /// <summary>
        /// ExamDateCalculator sets this: true inside the StartDate to EndDate window, false outside
        /// it, and true when no date window is configured.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value)
                    return;
                SetProperty(ref _isActive, value);
            }
        }

        /// <summary>
        /// Null unless IsHaveSpecialDate is set and both dates exist. Otherwise it gives two lines,
        /// start then end, each in the pattern dd.MM.yyyy - HH:mm.
        /// </summary>
        public string ExamStartEndDateText
        {
            get
            {
                if (!IsHaveSpecialDate || !StartDate.HasValue || !EndDate.HasValue)
                    return null;
                return string.Concat(StartDate.Value.ToString("dd.MM.yyyy - HH:mm"), Environment.NewLine, EndDate.Value.ToString("dd.MM.yyyy - HH:mm"));
            }
        }

        /// <summary>
        /// Countdown text written by ExamDateCalculator: time to the end while active, time to the
        /// start before the window, or a time-is-up message after it. It is empty when active with
        /// no time left.
        /// </summary>
        public string ExamDateInfo
        {
            get => _examDateInfo;
            set
            {
                if (string.Equals(_examDateInfo, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _examDateInfo, value);
            }
        }

        /// <summary>
        /// Shows "-" for a zero duration, otherwise the unit-labelled short form from ToShortForm.
        /// </summary>
        public string ExamDurationText
        {
            get => ExamDuration != TimeSpan.Zero ?
            ExamDuration.ToShortForm("Gün", "Saat", "Dakika", "Saniye", "Salise", true, true, true, false, false) : "-";
        }


        /// <summary>
        /// &amp;&amp; binds tighter than ||. This is true when RelatedExamId has a value, or when
        /// the selectable list is non-null with at least one item; an empty list counts as none.
        /// </summary>
        public bool HasRelatedExamOrRelatedExamList => HasRelatedExam || SelectableRelatedExamResultList != null && SelectableRelatedExamResultList.Any();

        public bool HasRelatedExam => RelatedExamId.HasValue;

        public bool RelatedExamIsSolved => RelatedExamResultModel != null;

        public ICommand ExamSelectedCommand
        {
            get => _examSelectedCommand;
            set
            {
                if (Equals(_examSelectedCommand, value))
                    return;
                _examSelectedCommand = value;
                RaisePropertyChanged(nameof(ExamSelectedCommand));
            }
        }

        public TimerControl Timer
        {
            get => _timer;
            set
            {
                if (Equals(_timer, value))
                    return;
                _timer = value;
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(Timer));
            }
        }

        /// <summary>
        /// Nothing here listens to the TimerControl, so callers invoke this after the timer's state
        /// changes to make bindings re-read IsBlocked.
        /// </summary>
        public void TimerStatusChange()
        {
            RaisePropertyChanged(() => IsBlocked);
        }

        /// <summary>
        /// Stops the timer, then awaits SelectOption(false) on each question that has a selection,
        /// one at a time in section and question order. Timer and Sections must both be set;
        /// questions with no selected option are skipped.
        /// </summary>
        public async Task ClearAll()
        {
            Timer.ChangeTimerStatus(TimerStatusEnum.Stop);
            foreach (var section in Sections)
            {
                foreach (var question in section.Questions)
                {
                    if (question.SelectedOption != null)
                        await question.SelectedOption.SelectOption(false);
                }
            }
        }

        /// <summary>
        /// Tick handler for Device.StartTimer: returning true schedules the next one-second tick,
        /// and false ends the timer for good. Example with a window from 10:00 to 12:00. At 09:00
        /// it is inactive, shows one hour to start and returns true. At 11:30 it is active, shows
        /// 30 minutes to end, appends that to the start label unless solved, and returns true. At
        /// 13:00 it is inactive, shows the time-is-up message and returns false.
        /// </summary>
        private bool ExamDateCalculator()
        {
            if (IsHaveSpecialDate)
            {
                if (StartDate.HasValue)
                {
                    if (EndDate.HasValue)
                    {
                        IsActive = DateTime.Now.IsBetween(StartDate.Value, EndDate.Value);

                        if (IsActive)
                        {
                            // The Ticks comparison keeps the remaining time from going negative,
                            // clamping it to zero at or past EndDate.
                            TimeSpan elapsedTimeToEnd = EndDate.Value.Ticks > DateTime.Now.Ticks ? EndDate.Value - DateTime.Now : TimeSpan.Zero;

                            ExamDateInfo = elapsedTimeToEnd != TimeSpan.Zero ? T("tryingexammodel_examdateinfo_remainingtimetoend", elapsedTimeToEnd.ToShortForm("Gün", "Saat", "Dakika", "Saniye", "Salise", true, true, true, true, false)) : string.Empty;

                            // Concatenation binds tighter than the conditional, so the countdown
                            // is appended only to the start label; a solved exam shows just the
                            // result label.
                            StartOrResultText = IsSolved ? T("examdetailviewmodel_button_myresult") : T("examdetailviewmodel_button_startexam") + Environment.NewLine + ExamDateInfo;
                            //Return kısmı true ise süre devam ediyor, false ise süre bitti artık geri sayıma gerek yok. bundan dolayı return kısmında elapsedTimeToEnd != TimeSpan.Zero nokta kullandım.
                            return elapsedTimeToEnd != TimeSpan.Zero;
                        }
                        // Reached outside the window. Before StartDate the time to start is
                        // positive and ticking continues. Once StartDate has passed while still
                        // outside the window, the time-is-up text is shown and ticking stops.
                        TimeSpan elapsedTimeToStart = StartDate.Value.Ticks > DateTime.Now.Ticks ? StartDate.Value - DateTime.Now : TimeSpan.Zero;
                        ExamDateInfo = elapsedTimeToStart != TimeSpan.Zero ? T("tryingexammodel_examdateinfo_remainingtimetostart", elapsedTimeToStart.ToShortForm("Gün", "Saat", "Dakika", "Saniye", "Salise", true, true, true, true, false)) : T("tryingexammodel_examdateinfo_timeisup");
                        return elapsedTimeToStart != TimeSpan.Zero;
                    }
                }
            }

            // With no special date, or with either date missing, the exam counts as available, and
            // returning false stops the timer after this first tick.
            IsActive = true;
            return false;
        }
    }
}
