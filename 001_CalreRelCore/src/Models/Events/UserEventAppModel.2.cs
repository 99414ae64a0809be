/*
 * Presents a user event in a list, with bindable properties plus display values derived from
 * completion, API origin and the end time. StatusIcon and TextColor choose between an API event, a
 * completed event, an open event still ahead and an open event already past, in that priority.
 * Setters for End, IsCompleted and IsApiEvent also raise change notifications for the derived
 * properties that depend on them. Changing IsCompleted raises EventStatedChangedEvent with a new
 * UserEvent copied from this model.
 */
using System;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Events
{
    public class UserEventAppModel : MvxViewModel
    {
        /// <summary>
        /// Handlers receive a UserEvent built from this model, not the model itself.
        /// </summary>
        public delegate void EventStatedChanged(UserEvent selectedUserEvent);

        public event EventStatedChanged EventStatedChangedEvent;

        private int _id;
        private string _name;
        private DateTime _startDate;
        private DateTime _end;
        private string _description;
        private bool _isCompleted;
        private bool _isApiEvent;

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
                RaisePropertyChanged(() => Name);
            }
        }
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate.Equals(value))
                {
                    return;
                }

                _startDate = value;
                RaisePropertyChanged(() => StartDate);
            }
        }
        public DateTime End
        {
            get => _end;
            set
            {
                if (_end.Equals(value))
                {
                    return;
                }

                // End feeds both time-based flags and through them StatusIcon and TextColor, so
                // all four are re-announced; they read DateTime.Now, so the mere passing of time
                // raises nothing until End, IsCompleted or IsApiEvent changes.
                _end = value;
                RaisePropertyChanged(() => IsUncompletedFutureEvent);
                RaisePropertyChanged(() => StatusIcon);
                RaisePropertyChanged(() => TextColor);
                RaisePropertyChanged(() => IsUncompletedPastEvent);
                RaisePropertyChanged(() => End);
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }
        public bool IsCompleted
        {
            get => _isCompleted;
            set
            {
                if (_isCompleted == value)
                {
                    return;
                }

                _isCompleted = value;
                RaisePropertyChanged(() => StatusIcon);
                RaisePropertyChanged(() => TextColor);
                RaisePropertyChanged(() => IsUncompletedFutureEvent);
                RaisePropertyChanged(() => IsUncompletedPastEvent);
                RaisePropertyChanged(() => IsCompleted);
                this.RaisePropertyChanged(() => IsCompleted);
                // The snapshot copies Id, Name, Description, StartDate, End and the new completion
                // state; UserId, IsApiEvent and ApiEventId keep their defaults, so handlers should
                // not rely on them.
                this.EventStatedChangedEvent?.Invoke(new UserEvent
                {
                    Id = Id,
                    Name = Name,
                    Description = Description,
                    StartDate = StartDate,
                    EndDate = End,
                    IsCompleted = _isCompleted
                });
            }
        }
        
        /// <summary>
        /// Also re-announces ShowSwitch, which is simply the negation of this flag.
        /// </summary>
        public bool IsApiEvent
        {
            get => _isApiEvent;
            set
            {
                if (_isApiEvent == value)
                {
                    return;
                }

                _isApiEvent = value;
                RaisePropertyChanged(() => StatusIcon);
                RaisePropertyChanged(() => TextColor);
                RaisePropertyChanged(() => ShowSwitch);
                RaisePropertyChanged(() => IsApiEvent);
            }
        }
        /// <summary>
        /// Picks one of four glyph strings with the same priority as TextColor: API event first,
        /// then completed, then open and still ahead, otherwise the fourth glyph.
        /// </summary>
        public string StatusIcon
        {
            get
            {
                if (IsApiEvent)
                {
                    return "ףּ";
                }

                return IsCompleted ? "ﰠ" : IsUncompletedFutureEvent ? "\uF0F0" : "ﰡ";
            }
        }

        public Color TextColor
        {
            get
            {
                if (IsApiEvent)
                {
                    return Color.Blue;
                }

                // For example, an open non-API event whose End is tomorrow is amber, one whose End
                // has passed is red, and once completed it turns green whatever End is.
                return IsCompleted ? Color.Green : IsUncompletedFutureEvent ? Color.FromHex("#fbc02d") : Color.Red;
            }
        }

        public bool ShowSwitch => !IsApiEvent;
        
        /// <summary>
        /// True only while not completed and the current local time is before End.
        /// </summary>
        public bool IsUncompletedFutureEvent
        {
            get => !_isCompleted && DateTime.Now < End;
        }

        /// <summary>
        /// Uses a strict comparison, so at the exact instant of End both time flags are false, and
        /// StatusIcon and TextColor fall back to the past-event glyph and red.
        /// </summary>
        public bool IsUncompletedPastEvent
        {
            get => !_isCompleted && DateTime.Now > End;
        }


    }
}
