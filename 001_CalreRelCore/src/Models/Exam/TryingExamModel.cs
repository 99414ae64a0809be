/*
 * Holds the state of one trial exam for data binding: identity, cover and download data,
 * related-exam links, sections, score types and an optional date window. Each property raises
 * change notifications for itself and for the derived values built on it. A repeating one-second
 * timer started in the constructor drives ExamDateCalculator, which keeps IsActive, ExamDateInfo
 * and StartOrResultText in line with the clock while a start and end date are set. IsBlocked and
 * CanSaveExam combine IsSolved, IsMobilOptik, IsTimeLimited and the attached TimerControl. The
 * control's own state changes are not observed here, so TimerStatusChange must be called to
 * refresh IsBlocked.
 */
using CalreRel.Core.Controls;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Resources;
using CalreRel.Core.Services;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamModel : ViewModels.BaseViewModel
    {
        public TryingExamModel()
        {
            // Device.StartTimer first calls ExamDateCalculator after one second and repeats only
            // while it returns true. IsHaveSpecialDate, StartDate and EndDate therefore have to be
            // set before that first tick, for example in an object initializer. Otherwise the
            // first call takes the fallback path, returns false, and the countdown never starts
            // for this instance.
            Device.StartTimer(TimeSpan.FromSeconds(1),ExamDateCalculator);
            // When this runs, IsSolved still has its default false, so the start text is chosen
            // here. The IsSolved setter refreshes it, and ExamDateCalculator overwrites it while
            // the window is open.
            StartOrResultText = IsSolved ? T("examdetailviewmodel_button_myresult") : T("examdetailviewmodel_button_startexam");
        }
        public Guid Guid
        {

            get { return guid; }
            set
            {
                if (guid == value) return;
                guid = value;
                RaisePropertyChanged(nameof(Guid));
            }
        }

        public string TryingExamName
        {
            get { return tryingExamName; }
            set
            {
                if (string.Equals(tryingExamName, value, StringComparison.Ordinal)) return;
                tryingExamName = value;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(TryingExamName));
            }
        }

        public string ExamCategory
        {
            get { return examCategory; }
            set
            {
                if (string.Equals(examCategory, value, StringComparison.Ordinal)) return;
                examCategory = value;
                RaisePropertyChanged(nameof(ExamCategory));
            }
        }

        public int TryingExamId
        {
            get { return tryingExamId; }
            set
            {
                if (tryingExamId == value) return;
                tryingExamId = value;
                RaisePropertyChanged(nameof(TryingExamId));
            }
        }

        public int TryingExamCategoryId
        {
            get { return tryingExamCategoryId; }
            set
            {
                if (tryingExamCategoryId == value) return;
                tryingExamCategoryId = value;
                RaisePropertyChanged(nameof(TryingExamCategoryId));
            }
        }

        public int ChoiceCount
        {
            get { return choiceCount; }
            set
            {
                if (choiceCount == value) return;
                choiceCount = value;
                RaisePropertyChanged(nameof(ChoiceCount));
            }
        }

        /// <summary>
        /// LiteDB uses this string as the document key (_id), so records that share a value address
        /// the same stored document.
        /// </summary>
        [BsonId]
        public string UniqueId
        {
            get { return uniqueId; }
            set
            {
                if (string.Equals(uniqueId, value, StringComparison.Ordinal)) return;
                uniqueId = value;
                RaisePropertyChanged(nameof(UniqueId));
            }
        }

        public BookLetType BookLetType
        {
            get { return bookLetType; }
            set
            {
                if (bookLetType == value) return;
                bookLetType = value;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(BookLetType));
            }
        }

        /// <summary>
        /// Both TryingExamName and BookLetType raise Title from their setters, because the text is
        /// rebuilt on each read as "&lt;name&gt; - &lt;enum member name&gt;".
        /// </summary>
        public string Title => $"{TryingExamName} - {BookLetType.ToString()}";



        public byte[] TryingExamCoverImage
        {
            get { return tryingExamCoverImage; }
            set
            {
                // Equals compares array references here. Assigning a new array with identical
                // bytes still notifies, while changing bytes inside the current array does not.
                if (Equals(tryingExamCoverImage, value)) return;
                tryingExamCoverImage = value;
                RaisePropertyChanged(nameof(TryingExamCoverImage));
            }
        }
        public string CoverImageUrl
        {
            get { return coverImageUrl; }
            set
            {
                if (string.Equals(coverImageUrl, value, StringComparison.Ordinal)) return;
                coverImageUrl = value;
                RaisePropertyChanged(nameof(CoverImageUrl));
            }
        }

        public string Info
        {
            get { return info; }
            set
            {
                if (string.Equals(info, value, StringComparison.Ordinal)) return;
                info = value;
                RaisePropertyChanged(nameof(Info));
            }
        }



        /// <summary>
        /// With IsMobilOptik set the exam is never blocked. Otherwise it is blocked when already
        /// solved, when no Timer is attached, when the timer is inactive, or when a time limit
        /// applies and the timer reports time up. Example: not solved, active timer, IsTimeLimited
        /// true and Timer.TimeIsUp true gives true. The null check short-circuits before any Timer
        /// member is read, and it is Timer.TimeIsUp that counts, not this model's own TimeIsUp
        /// property.
        /// </summary>
        public bool IsBlocked => (IsSolved || Timer == null || ((IsTimeLimited && Timer.TimeIsUp) || !Timer.TimerIsActive))&&!IsMobilOptik;

        /// <summary>
        /// Saving is allowed before the exam is solved, and afterwards only when IsMobilOptik is
        /// set.
        /// </summary>
        public bool CanSaveExam => !IsSolved || IsMobilOptik;

        public bool IsSolved
        {
            get { return isSolved; }
            set
            {
                if (isSolved == value) return;
                isSolved = value;
                // Flipping the solved state swaps the button between the result and start labels
                // and re-announces IsBlocked and CanSaveExam, which both read IsSolved.
                StartOrResultText = IsSolved ? T("examdetailviewmodel_button_myresult") : T("examdetailviewmodel_button_startexam");
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(CanSaveExam));
                RaisePropertyChanged(nameof(IsSolved));
            }
        }

        public bool TimeIsUp
        {
            get { return timeIsUp; }
            set
            {
                if (timeIsUp == value) return;
                timeIsUp = value;
                RaisePropertyChanged(nameof(TimeIsUp));
            }
        }

        public bool IsTimeLimited
        {
            get { return isTimeLimited; }
            set
            {
                if (isTimeLimited == value) return;
                isTimeLimited = value;
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(IsTimeLimited));
            }
        }


        /// <summary>
        /// Stops the attached timer, then awaits SelectOption(false) on each answered question's
        /// selected option, one after another; questions without a selection are skipped. Timer and
        /// Sections are dereferenced without checks, so both must be set before this is called.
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

        public int? TryingExamResultId
        {
            get { return tryingExamResultId; }
            set
            {
                if (Nullable.Equals(tryingExamResultId, value)) return;
                tryingExamResultId = value;
                RaisePropertyChanged(nameof(TryingExamResultId));
            }
        }

        public TimeSpan ExamDuration
        {
            get { return examDuration; }
            set
            {
                if (TimeSpan.Equals(examDuration, value)) return;
                examDuration = value;
                RaisePropertyChanged(nameof(ExamDurationText));
                RaisePropertyChanged(nameof(ExamDuration));
            }
        }

        public bool IsDownloadable
        {
            get { return isDownloadable; }
            set
            {
                if (isDownloadable == value) return;
                isDownloadable = value;
                RaisePropertyChanged(nameof(IsDownloadable));
            }
        }

        public string DownloadUrl
        {
            get { return downloadUrl; }
            set
            {
                if (string.Equals(downloadUrl, value, StringComparison.Ordinal)) return;
                downloadUrl = value;
                RaisePropertyChanged(nameof(DownloadUrl));
            }
        }

        public int? RelatedExamId
        {
            get { return relatedExamId; }
            set
            {
                if (Nullable.Equals(relatedExamId, value)) return;
                relatedExamId = value;
                RaisePropertyChanged(nameof(HasRelatedExam));
                RaisePropertyChanged(nameof(HasRelatedExamOrRelatedExamList));
                RaisePropertyChanged(nameof(RelatedExamId));
            }
        }

        public string RelatedExamName
        {
            get { return relatedExamName; }
            set
            {
                if (string.Equals(relatedExamName, value, StringComparison.Ordinal)) return;
                relatedExamName = value;
                RaisePropertyChanged(nameof(RelatedExamName));
            }
        }
        public string RelatedExamImageUrl
        {
            get { return relatedExamImageUrl; }
            set
            {
                if (string.Equals(relatedExamImageUrl, value, StringComparison.Ordinal)) return;
                relatedExamImageUrl = value;
                RaisePropertyChanged(nameof(RelatedExamImageUrl));
            }
        }

        public RelatedExamResultModel RelatedExamResultModel
        {
            get { return relatedExamResultModel; }
            set
            {
                if (Equals(relatedExamResultModel, value)) return;
                relatedExamResultModel = value;
                RaisePropertyChanged(nameof(RelatedExamIsSolved));
                RaisePropertyChanged(nameof(RelatedExamResultModel));
            }
        }

        public List<RelatedExamResultModel> SelectableRelatedExamResultList
        {
            get { return selectableRelatedExamResultList; }
            set
            {
                // Only a different list instance notifies. HasRelatedExamOrRelatedExamList is
                // re-read only after a new list is assigned, not when items are added to or
                // removed from the current one.
                if (Equals(selectableRelatedExamResultList, value)) return;
                selectableRelatedExamResultList = value;
                RaisePropertyChanged(nameof(HasRelatedExamOrRelatedExamList));
                RaisePropertyChanged(nameof(SelectableRelatedExamResultList));
            }
        }

        public bool IsHaveSpecialDate
        {
            get { return isHaveSpecialDate; }
            set
            {
                if (isHaveSpecialDate == value) return;
                isHaveSpecialDate = value;
                RaisePropertyChanged(nameof(ExamStartEndDateText));
                RaisePropertyChanged(nameof(IsHaveSpecialDate));
            }
        }

        public DateTime? StartDate
        {
            get { return startDate; }
            set
            {
                if (Nullable.Equals(startDate, value)) return;
                startDate = value;
                RaisePropertyChanged(nameof(ExamStartEndDateText));
                RaisePropertyChanged(nameof(StartDate));
            }
        }

        public DateTime? EndDate
        {
            get { return endDate; }
            set
            {
                if (Nullable.Equals(endDate, value)) return;
                endDate = value;
                RaisePropertyChanged(nameof(ExamStartEndDateText));
                RaisePropertyChanged(nameof(EndDate));
            }
        }

        public bool IsMobilOptik
        {
            get { return isMobilOptik; }
            set
            {
                if (isMobilOptik == value) return;
                isMobilOptik = value;
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(CanSaveExam));
                RaisePropertyChanged(nameof(IsMobilOptik));
            }
        }

        /// <summary>
        /// Written from three places: the constructor, the IsSolved setter, and ExamDateCalculator
        /// while the date window is open. The latest write wins.
        /// </summary>
        public string StartOrResultText
        {
            get => _startOrResultText;
            set
            {
                if (string.Equals(_startOrResultText, value, StringComparison.Ordinal)) return;
                SetProperty(ref _startOrResultText, value); ;
            }
        }



        /// <summary>
        /// Set by ExamDateCalculator on each tick: true inside the date window, false outside it,
        /// and true when no complete window is configured.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value) return;
                SetProperty(ref _isActive, value);
            }
        }


        public string ExamStartEndDateText
        {
            get
            {
                // Needs the flag and both dates. It gives StartDate on the first line and EndDate
                // on the second, each as day.month.year - hour:minute; otherwise it returns null.
                if (IsHaveSpecialDate && StartDate != null && EndDate != null)
                {
                    return $"{StartDate.Value.ToString("dd.MM.yyyy - HH:mm")}{Environment.NewLine}{EndDate.Value.ToString("dd.MM.yyyy - HH:mm")}";
                }
                return null;
            }
        }
        public string ExamDateInfo
        {
            get => _examDateInfo;
            set
            {
                if (string.Equals(_examDateInfo, value, StringComparison.Ordinal)) return;
                SetProperty(ref _examDateInfo, value);
            }
        }

        /// <summary>
        /// The default zero duration shows "-" instead of a formatted duration.
        /// </summary>
        public string ExamDurationText => ExamDuration != TimeSpan.Zero ? ExamDuration.ToShortForm("Gün", "Saat", "Dakika", "Saniye", "Salise", true, true, true, false, false) : "-";

        public bool HasRelatedExamOrRelatedExamList
        {
            // True when a related exam id is set or the selectable list has at least one entry; a
            // null list counts as empty.
            get { return HasRelatedExam || (SelectableRelatedExamResultList != null && SelectableRelatedExamResultList.Any()); }

        }

        public bool HasRelatedExam => RelatedExamId != null;
        /// <summary>
        /// A related exam counts as solved as soon as a result model is attached.
        /// </summary>
        public bool RelatedExamIsSolved => RelatedExamResultModel != null;

        public List<TryingExamSectionModel> Sections
        {
            get { return sections; }
            set
            {
                if (Equals(sections, value)) return;
                sections = value;
                RaisePropertyChanged(nameof(Sections));
            }
        }

        public List<ScoreTypeModel> ScoreTypes
        {
            get { return scoreTypes; }
            set
            {
                if (Equals(scoreTypes, value)) return;
                scoreTypes = value;
                RaisePropertyChanged(nameof(ScoreTypes));
            }
        }

        public ICommand ExamSelectedCommand
        {
            get { return examSelectedCommand; }
            set
            {
                if (Equals(examSelectedCommand, value)) return;
                examSelectedCommand = value;
                RaisePropertyChanged(nameof(ExamSelectedCommand));
            }
        }

        public TimerControl Timer
        {
            get { return timer; }
            set
            {
                if (Equals(timer, value)) return;
                timer = value;
                // IsBlocked reads both whether a timer is attached and its state, so swapping the
                // control must re-evaluate it.
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(Timer));
            }
        }


        /// <summary>
        /// The TimerControl's status changes are not observed by this model, so code that changes
        /// that status calls this to re-evaluate IsBlocked.
        /// </summary>
        public void TimerStatusChange()
        {
            RaisePropertyChanged(() => IsBlocked);
        }

        /// <summary>
        /// Runs as the Device.StartTimer callback, and its return value decides whether another
        /// tick follows. With the flag and both dates set, it re-evaluates the window each second
        /// and keeps ticking while there is a countdown to show. In every other case it marks the
        /// exam active and stops.
        /// </summary>
        private bool ExamDateCalculator()
        {
            if (IsHaveSpecialDate)
            {
                if (StartDate != null)
                {
                    if (EndDate != null)
                    {
                        IsActive = DateTime.Now.IsBetween(StartDate.Value, EndDate.Value);
                        if (IsActive)
                        {
                            // Remaining time to the end, clamped to zero. Example: with a
                            // 09:00–12:00 window at 11:30 this is 30 minutes. The info text
                            // carries that countdown, the start button shows it on a second line
                            // unless the exam is solved, and the timer continues. Once the
                            // remainder is zero the info is emptied and ticking stops.
                            var timeSpan = EndDate.Value.Ticks > DateTime.Now.Ticks ? EndDate.Value - DateTime.Now : TimeSpan.Zero;
                            ExamDateInfo = timeSpan != TimeSpan.Zero ? T("tryingexammodel_examdateinfo_remainingtimetoend", timeSpan.ToShortForm("Gün", "Saat", "Dakika", "Saniye", "Salise", true, true, true, true, false)) : "";
                            StartOrResultText = IsSolved ? T("examdetailviewmodel_button_myresult") : $"{T("examdetailviewmodel_button_startexam")}{Environment.NewLine}{ExamDateInfo}";
                            return timeSpan != TimeSpan.Zero;
                        }
                        else
                        {
                            // Outside the window. Before the start it counts down to the start and
                            // keeps ticking: at 08:00 with a 09:00 start it shows one hour and
                            // returns true. After the end the start has passed, so the time-is-up
                            // text appears and the timer stops. StartOrResultText is left
                            // unchanged on this path.
                            var timeSpan = StartDate.Value.Ticks > DateTime.Now.Ticks ? StartDate.Value - DateTime.Now : TimeSpan.Zero;
                            ExamDateInfo = timeSpan != TimeSpan.Zero ? T("tryingexammodel_examdateinfo_remainingtimetostart", timeSpan.ToShortForm("Gün", "Saat", "Dakika", "Saniye", "Salise", true, true, true, true, false)) : T("tryingexammodel_examdateinfo_timeisup");
                            return timeSpan != TimeSpan.Zero;
                        }
                    }
                }

            }
            // Reached when no complete window is configured. The exam is treated as active, and
            // returning false ends the timer, so dates set after this tick are never evaluated.
            IsActive = true;
            return false;
        }

        #region Fields

        private bool isSolved;
        private bool timeIsUp;
        private bool isTimeLimited;
        private Guid guid;
        private string tryingExamName;
        private int tryingExamId;
        private int tryingExamCategoryId;
        private int choiceCount;
        private string uniqueId;
        private BookLetType bookLetType;
        private byte[] tryingExamCoverImage;
        private int? tryingExamResultId;
        private TimeSpan examDuration;
        private string coverImageUrl;
        private string info;
        private string examCategory;
        private bool isDownloadable;
        private string downloadUrl;
        private int? relatedExamId;
        private string relatedExamName;
        private string relatedExamImageUrl;
        private RelatedExamResultModel relatedExamResultModel;
        private List<RelatedExamResultModel> selectableRelatedExamResultList;
        private List<TryingExamSectionModel> sections;
        private List<ScoreTypeModel> scoreTypes;
        private bool isHaveSpecialDate;
        private DateTime? startDate;
        private DateTime? endDate;
        private bool isMobilOptik;
        private string _startOrResultText;
        private string _examDateInfo;
        private bool _isActive;
        private ICommand examSelectedCommand;
        private TimerControl timer;
        #endregion
    }
}
