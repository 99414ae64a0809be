/*
 * Presents an event for display by deriving a status glyph, a text color and two timing flags from
 * IsCompleted, IsApiEvent and End compared with the current clock. The input setters raise
 * PropertyChanged for these derived read-only properties too. Changing IsCompleted also fires
 * EventStatedChangedEvent with a newly built UserEvent holding the current values.
 */
using System;
using CalreRel.Core.Messenger;
using CalreRel.Core.Services.Interfaces;
using LiteDB;
using MvvmCross;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Events
{
	using MvvmCross.Commands;
	using MvvmCross.Navigation;
	using MvvmCross.ViewModels;

	public class UserEventAppModel : MvxViewModel
    {
        /// <summary>
        /// Subscribers receive a separate UserEvent copy rather than this model.
        /// </summary>
        public delegate void EventStatedChanged(UserEvent userEvent);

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
                    return;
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
                    return;

                _name = value;
                RaisePropertyChanged(() => Name);
                
            }
        }
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (DateTime.Equals(_startDate, value))
                    return;

                _startDate = value;
               
               RaisePropertyChanged(() => StartDate);
            }
        }
        public DateTime End
        {
            get => _end;
            set
            {
                if (DateTime.Equals(_end, value))
                    return;

                // End feeds both timing flags, StatusIcon and TextColor, so each is notified
                // before End itself.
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
                    return;

                _description = value;
                RaisePropertyChanged(()=>Description);
            }
        }

        public bool IsCompleted
        {
            get => _isCompleted;
            set
            {
                if (_isCompleted.Equals(value))
                    return;
                _isCompleted = value;
                RaisePropertyChanged(()=>StatusIcon);
                RaisePropertyChanged(()=>TextColor);
                RaisePropertyChanged(()=>IsUncompletedFutureEvent);
                RaisePropertyChanged(()=>IsUncompletedPastEvent);
                RaisePropertyChanged(() => IsCompleted);
                RaisePropertyChanged(() => IsCompleted);
                // The event is raised only on an actual change. The copy has no UserId,
                // IsApiEvent, ApiEventId or ReminderActive set, so these stay at their defaults.
                EventStatedChangedEvent?.Invoke(new UserEvent()
                {
                    Id=this.Id,
                    Name = this.Name,
                    Description = this.Description,
                    StartDate = this.StartDate,
                    EndDate = this.End,
                    IsCompleted = this._isCompleted

                });
            }
        }

        public bool IsApiEvent
        {
            get => _isApiEvent;
            set
            {
                if (_isApiEvent == value)
                    return;

                // IsApiEvent affects StatusIcon, TextColor and ShowSwitch, but not the timing
                // flags, which read only IsCompleted and End.
                _isApiEvent = value;
                RaisePropertyChanged(()=>StatusIcon);
                RaisePropertyChanged(()=>TextColor);
                RaisePropertyChanged(()=>ShowSwitch);
                RaisePropertyChanged(()=>IsApiEvent);


            }
        }

        public string StatusIcon
        {
            get
            {
                // API events get one fixed glyph; otherwise completed events get their own glyph,
                // and uncompleted ones get one glyph for a future End and another for an End now
                // or past.
                if (IsApiEvent == false)
                    return IsCompleted == false? IsUncompletedFutureEvent? "\udb80\udcf0" : "\udb83\udc45" :"\udb83\udc44";
                return "\udb82\udf67";
            }
        }

        public Color TextColor
        {
            get
            {
                // An uncompleted local event ending tomorrow is #fbc02d, one ending yesterday is
                // red, a completed one is green, and any API event is blue. With End equal to
                // DateTime.Now it is red.
                if (IsApiEvent == false)
                    return IsCompleted == false? IsUncompletedFutureEvent? Color.FromHex("#fbc02d") : Color.Red : Color.Green;
                return Color.Blue;
            }
        }

        public bool ShowSwitch => IsApiEvent == false;
        /// <summary>
        /// DateTime.Now is read on each evaluation, but bindings refresh only on setter
        /// notifications, so a view keeps its state as the clock passes End; when End equals Now,
        /// both flags are false.
        /// </summary>
        public bool IsUncompletedFutureEvent => IsCompleted==false && DateTime.Now < End;
        public bool IsUncompletedPastEvent => IsCompleted==false && DateTime.Now > End;

        
    }
}
