/*
 * Counts down to EndDate for one entry, exposing the remaining time and raising events as it runs.
 * Start schedules a repeating Xamarin.Forms timer, and each tick recomputes RemainTime from the
 * current local time. While more than one second remains, a tick raises Ticked; after that it
 * raises Completed once, which also stops the timer. Days, Hours, Minutes and Progress are plain
 * bindable values that this class does not compute itself.
 */
using System;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.Models.CountDown
{
    public class Countdown : MvxViewModel
    {
        /// <summary>
        /// Raised once per Start call, when a tick finds one second or less remaining; it carries
        /// no arguments.
        /// </summary>
        public event Action Completed;

        /// <summary>
        /// Raised on each tick that still has more than one second left, passing this instance to
        /// the handler.
        /// </summary>
        public event Action<Countdown> Ticked;

        private int _id;
        private string _name;
        private bool _isSelected;
        private DateTime _endDate;
        private TimeSpan _remainTime;
        private string _days;
        private string _hours;
        private string _minutes;
        private double _progress;

        /// <summary>
        /// Sınav Kayıt Tarih Id'si
        /// </summary>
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

        /// <summary>
        /// Başlık Örn(Sınav tarihine ne kadar kaldı)
        /// </summary>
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

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                RaisePropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// Sınav tarihi
        /// </summary>
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (DateTime.Equals(_endDate, value))
                    return;

                _endDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }

        public TimeSpan RemainTime
        {
            get => _remainTime;
            // Private setter: only Start updates the remaining time.
            private set
            {
                if (TimeSpan.Equals(_remainTime, value))
                    return;

                _remainTime = value;
                RaisePropertyChanged(() => RemainTime);
                RaisePropertyChanged(() => RemainTime);
            }
        }

        public string Days
        {
            get => _days;
            set
            {
                if (string.Equals(_days, value, StringComparison.Ordinal))
                    return;

                _days = value;
                RaisePropertyChanged(() => Days);
                RaisePropertyChanged(() => Days);
            }
        }

        public string Hours
        {
            get => _hours;
            set
            {
                if (string.Equals(_hours, value, StringComparison.Ordinal))
                    return;

                _hours = value;
                RaisePropertyChanged(() => Hours);
                RaisePropertyChanged(() => Hours);
            }
        }

        public string Minutes
        {
            get => _minutes;
            set
            {
                if (string.Equals(_minutes, value, StringComparison.Ordinal))
                    return;

                _minutes = value;
                RaisePropertyChanged(() => Minutes);
                RaisePropertyChanged(() => Minutes);
            }
        }
        /// <summary>
        /// Sınava ne kadar kaldı
        /// </summary>

        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                    return;

                _progress = value;
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => Progress);
            }
        }

        public void Start(int seconds = 1)
        {
            // Device.StartTimer invokes the callback after each interval and keeps repeating while
            // it returns true. The first tick comes one interval after Start, not immediately, and
            // each call to Start schedules its own timer.
            Device.StartTimer(TimeSpan.FromSeconds(seconds), () =>
            {
                // DateTime subtraction ignores Kind, so EndDate must be in local time for this
                // difference to be correct; a past EndDate gives a negative span.
                RemainTime = EndDate - DateTime.Now;

                // Example: EndDate 5.5 seconds ahead with a one-second interval gives ticks at
                // about 4.5, 3.5, 2.5 and 1.5 seconds remaining, then Completed at about 0.5. A
                // past EndDate completes on the first tick.
                var nextTime = RemainTime.TotalSeconds > 1;

                if (nextTime)
                {
                    Ticked?.Invoke(this);
                }
                else
                {
                    Completed?.Invoke();
                }
                return nextTime;
            });
        }
    }
}
