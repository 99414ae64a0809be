/*
 * Models one countdown toward EndDate as a bindable view model whose setters raise change
 * notifications only when a value really changes. Start runs a repeating Xamarin.Forms timer that
 * recomputes RemainTime from the clock on every callback. It raises Ticked while more than one
 * second remains, then raises Completed once and stops. Days, Hours, Minutes and Progress are
 * plain bindable values; nothing here computes them from RemainTime.
 */
using System;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.Models.CountDown
{
    public class Countdown: MvxViewModel
    {
        /// <summary>
        /// Raised once, from the timer callback, when one second or less remains; it carries no
        /// arguments, so handlers that need the countdown must hold it themselves.
        /// </summary>
        public event Action Completed;

        /// <summary>
        /// Raised on every timer callback while more than one second remains, passing this instance
        /// so a single handler can serve many countdowns.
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
        /// Like every setter in this class, it returns early on an equal value, so bindings see no
        /// notification when the same value is assigned again.
        /// </summary>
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

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                this.RaisePropertyChanged(() => IsSelected);
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate.Equals(value))
                {
                    return;
                }

                _endDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }

        /// <summary>
        /// The setter is private because RemainTime is derived only inside Start, as EndDate minus
        /// the current local time.
        /// </summary>
        public TimeSpan RemainTime
        {
            get => _remainTime;
            private set
            {
                if (_remainTime.Equals(value))
                {
                    return;
                }

                _remainTime = value;
                RaisePropertyChanged(() => RemainTime);
                this.RaisePropertyChanged(() => RemainTime);
            }
        }

        /// <summary>
        /// Days, Hours and Minutes are stored as display strings and compared ordinally; Start
        /// never updates them.
        /// </summary>
        public string Days
        {
            get => _days;
            set
            {
                if (string.Equals(_days, value, StringComparison.Ordinal))
                {
                    return;
                }

                _days = value;
                RaisePropertyChanged(() => Days);
                this.RaisePropertyChanged(() => Days);
            }
        }

        public string Hours
        {
            get => _hours;
            set
            {
                if (string.Equals(_hours, value, StringComparison.Ordinal))
                {
                    return;
                }

                _hours = value;
                RaisePropertyChanged(() => Hours);
                this.RaisePropertyChanged(() => Hours);
            }
        }

        public string Minutes
        {
            get => _minutes;
            set
            {
                if (string.Equals(_minutes, value, StringComparison.Ordinal))
                {
                    return;
                }

                _minutes = value;
                RaisePropertyChanged(() => Minutes);
                this.RaisePropertyChanged(() => Minutes);
            }
        }

        /// <summary>
        /// Compared with exact double equality, so only a bit-identical value skips the
        /// notification.
        /// </summary>
        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                {
                    return;
                }

                _progress = value;
                RaisePropertyChanged(() => Progress);
                this.RaisePropertyChanged(() => Progress);
            }
        }

        /// <summary>
        /// Each call schedules its own timer, so calling Start twice gives two independent
        /// callbacks that each raise Ticked and Completed.
        /// </summary>
        public void Start(int seconds = 1)
        {
            Device.StartTimer(TimeSpan.FromSeconds(seconds), () =>
            {
                // Recomputed from the clock each time rather than decremented, so a late or
                // skipped callback does not make the count drift.
                this.RemainTime = this.EndDate - DateTime.Now;
                // For example, with EndDate 90 seconds ahead and a one-second interval, the
                // callbacks see about 89, 88 and so on, raising Ticked each time; once 1 second or
                // less is left, or EndDate is already past, repeat is false.
                bool repeat = this.RemainTime.TotalSeconds > 1;
                if (repeat)
                {
                    this.Ticked?.Invoke(this);
                }
                else
                {
                    this.Completed?.Invoke();
                }

                // Returning false tells Device.StartTimer to stop calling back, so Completed fires
                // only once per Start call.
                return repeat;
            });
        }
    }
}
