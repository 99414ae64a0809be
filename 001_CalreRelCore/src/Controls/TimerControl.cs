/*
 * Shows a start/stop icon button, a label with the elapsed time and, when a limit is set, a label
 * with the remaining time. A DevAppTimer ticking every 100 ms adds to Duration while TimerIsActive
 * is true. Each Duration change recomputes RemainingDuration, and on a limited timer reaching zero
 * pauses the control and sets TimeIsUp. Taps on the button or labels go to the toggling
 * ChangeTimerStatus handler, and code can force a state through the TimerStatusEnum overload. The
 * view is built after a short delay, and UpdateView does nothing until then.
 */
using Acr.UserDialogs;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Resources;
using CalreRel.Core.VideoLibrary;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using VideoStatus = CalreRel.Core.Enums.VideoStatus;

namespace CalreRel.Core.Controls
{
    public class TimerControl : StackLayout
    {
        /// <summary>
        /// Invoked each time TimerIsActive actually changes, after the new value is stored.
        /// </summary>
        public Action TimerStatusChange;

        private static readonly BindablePropertyKey StatusPropertyKey = BindableProperty.CreateReadOnly("Status", typeof(VideoStatus), typeof(TimerControl), VideoStatus.NotReady);

        public static readonly BindableProperty StatusProperty = StatusPropertyKey.BindableProperty;

        public static readonly BindableProperty IsTimeLimitedProperty = BindableProperty.Create(nameof(IsTimeLimited), typeof(bool), typeof(TimerControl), null);

        public static readonly BindableProperty TimeLimitProperty = BindableProperty.Create("TimeLimit", typeof(TimeSpan), typeof(TimerControl), null);

        private readonly CalreRel.Core.Helpers.DevAppTimer _timer;
        private Label _remainLabel;

        private Button _startStopIconButton;

        private Label _timerLabel;
        /// <summary>
        /// Each tick adds exactly this amount to Duration, so the elapsed time counts ticks rather
        /// than reading a clock.
        /// </summary>
        private readonly TimeSpan _timerTickSec = TimeSpan.FromMilliseconds(100);

        public TimerControl()
        {
            // The timer is started and stopped only by the TimerIsActive setter.
            _timer = new CalreRel.Core.Helpers.DevAppTimer(_timerTickSec, OnTimerTick);
            InitVisibility();
        }

        private async void InitVisibility()
        {
            // The delay lets the constructor return before CreateView runs, so values set right
            // after construction are read by it.
            await Task.Delay(2);
            CreateView();
        }

        /// <summary> Creates control for timer.</summary>
        public void CreateView()
        {
            // The button starts in the green idle look, and UpdateView swaps its glyph and colors
            // with the running state.
            _startStopIconButton = new ExtendedButton()
            {
                BackgroundColor = Color.Transparent,
                Text = "\uDB81\uDC0A",
                FontFamily = CommonExtensions.GetMaterialFontFamily(),
                FontSize = 15,
                HeightRequest = 30,
                WidthRequest = 30,
                BorderWidth = 2,
                CornerRadius = 20,
                BorderColor = Color.FromHex("#43a047"),
                TextColor = Color.FromHex("#43a047"),
            };

            _timerLabel = new Label()
            {
                FontSize = 17,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Text = DurationText,
                Style = ResourceHelper.Get<Style>("LabelStyle")
            };


            // One tap recognizer serves both labels, and the button's Clicked uses the same
            // handler, so any of them toggles the timer.
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
            };

            tapGestureRecognizer.Tapped += ChangeTimerStatus;
            _startStopIconButton.Clicked += ChangeTimerStatus;
            _timerLabel.GestureRecognizers.Add(tapGestureRecognizer);


            // The remaining-time label is built only when a limit applies, and RemainingDuration
            // starts at the full limit.
            if (IsTimeLimited || TimeLimit != TimeSpan.Zero)
            {
                RemainingDuration = TimeLimit;

                _remainLabel = new Label()
                {
                    FontSize = 17,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Text = RemainingDurationText,
                    Style = ResourceHelper.Get<Style>("LabelStyle")
                };

                _remainLabel.GestureRecognizers.Add(tapGestureRecognizer);
                Children.Add(_remainLabel);
            }
            Children.Add(_startStopIconButton);
            Children.Add(_timerLabel);
            // Applies the current running state to the newly built button and labels.
            UpdateView(TimerIsActive);
        }

        /// <summary> Updates timer control - changes status of the timer button.</summary>
        public void UpdateView(bool timerIsActive)
        {
            // Before CreateView has run there is nothing to update; CreateView applies the state.
            if (_startStopIconButton == null || _timerLabel == null) return;
            if (IsTimeLimited || TimeLimit != TimeSpan.Zero)
            {
                // The remaining-time label is refreshed only in limited mode. The null check
                // covers the case where that label was never built.
                _remainLabel?.SetValue(Label.TextProperty, RemainingDurationText);
            }
            // The button is yellow while running and green while stopped.
            _startStopIconButton.Text = timerIsActive ? "\uDB80\uDFE4" : "\uDB81\uDC0A";
            _startStopIconButton.BorderColor = timerIsActive ? Color.FromHex("#fbc02d") : Color.FromHex("#43a047");
            _startStopIconButton.TextColor = timerIsActive ? Color.FromHex("#fbc02d") : Color.FromHex("#43a047");

            _timerLabel.Text = DurationText;
        }

        /// <summary> Defines can change timer status by user if timer limitation exists.</summary>
        public bool IsTimeLimited
        {
            get
            {
                return (bool)GetValue(IsTimeLimitedProperty);
            }

            set
            {
                // Returning early on an unchanged value avoids extra change notifications.
                if (IsTimeLimited == value) return;
                SetValue(IsTimeLimitedProperty, value);
                OnPropertyChanged(nameof(IsTimeLimited));
            }
        }

        /// <summary>Time limit for timer.</summary>
        public TimeSpan TimeLimit
        {
            get
            {
                return (TimeSpan)GetValue(TimeLimitProperty);
            }

            set
            {
                if (TimeSpan.Equals(TimeLimit, value)) return;
                SetValue(TimeLimitProperty, value);
                OnPropertyChanged(nameof(TimeLimit));
            }
        }

        /// <summary> Current status of timer - if it is working or not.</summary>
        public bool TimerIsActive
        {
            get
            {
                return _timerIsActive;
            }

            set
            {
                if (_timerIsActive == value) return;
                // The view is refreshed with the incoming value before the field is stored. The
                // Running checks below keep the timer from being started or stopped twice.
                UpdateView(value);
                _timerIsActive = value;
                OnPropertyChanged(nameof(TimerIsActive));
                TimerStatusChange?.Invoke();
                if (value && !_timer.Running)
                    _timer.Start();

                if (!value && _timer.Running)
                    _timer.Stop();
            }
        }

        /// <summary> Flag equals true if time for task to complete is up.</summary>
        public bool TimeIsUp
        {
            get
            {
                return _timeIsUp;
            }
            set
            {
                if (_timeIsUp == value) return;
                _timeIsUp = value;
                OnPropertyChanged(nameof(TimeIsUp));
            }
        }

        private bool _timerIsActive;

        private bool _timeIsUp;

        /// <summary> Durability of task/action from start and to end that can be tracked by user. </summary> 
        public TimeSpan Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if (TimeSpan.Equals(_duration, value)) return;
                _duration = value;
                // DurationText is derived from Duration, so it is notified as well.
                OnPropertyChanged(nameof(DurationText));
                OnPropertyChanged(nameof(Duration));

                // Remaining time is the limit minus the elapsed time, built from hour, minute and
                // second parts and clamped at zero. For example, limit 00:05:00 and elapsed
                // 00:01:30 give TimeSpan(0, 4, −30) = 00:03:30. Days and the 100 ms fractions are
                // dropped, so the value changes once per second.
                RemainingDuration = TimeSpan.Zero >= TimeLimit - value ? TimeSpan.Zero : new TimeSpan(TimeLimit.Hours - value.Hours, TimeLimit.Minutes - value.Minutes, TimeLimit.Seconds - value.Seconds);
            }
        }

        /// <summary> Text value of durability time of task. </summary> 
        public string DurationText
        {
            get
            {
                // Hours is the 0–23 component of the TimeSpan, so whole days do not appear in the
                // text.
                return $"{Duration.Hours:D2}:{Duration.Minutes:D2}:{Duration.Seconds:D2}";
            }
        }

        private TimeSpan _duration;
        private TimeSpan _remainingDuration;

        /// <summary> Time remaining to complete task if timelimit exists or if timer was used. </summary> 
        public TimeSpan RemainingDuration
        {
            get
            {
                return _remainingDuration;
            }
            set
            {
                if (TimeSpan.Equals(_remainingDuration, value)) return;
                _remainingDuration = value;
                OnPropertyChanged(nameof(RemainingDurationText));
                OnPropertyChanged(nameof(RemainingDuration));

                // The remaining-time label turns red once nothing remains.
                if (value <= TimeSpan.Zero)
                    _remainLabel?.SetValue(Label.TextColorProperty, Color.Red);
                // The timer pauses itself only when IsTimeLimited is true. With just a TimeLimit
                // set, the label turns red and the timer keeps running.
                if (value > TimeSpan.Zero || !IsTimeLimited) return;

                // Pausing stops the timer. TimeIsUp then blocks later ticks and user restarts.
                ChangeTimerStatus(TimerStatusEnum.Pause);
                TimeIsUp = true;
            }
        }

        /// <summary> Text value of pending time to complete task. </summary> 
        public string RemainingDurationText
        {
            get
            {
                return $"{RemainingDuration.Hours:D2}:{RemainingDuration.Minutes:D2}:{RemainingDuration.Seconds:D2}";
            }
        }

        /// <summary> Flag of current timer status.</summary>
        public TimerStatusEnum Status
        {
            get { return (TimerStatusEnum)GetValue(StatusProperty); }
        }

        /// <summary> Flag of current timer status.</summary>
        public TimerStatusEnum TimerStatus
        {
            get { return _timerStatus; }
            set
            {
                if (_timerStatus == value) return;
                _timerStatus = value;
                OnPropertyChanged(nameof(TimerStatus));
            }
        }

        private TimerStatusEnum _timerStatus;

        /// <summary> Action when timer tick is happen.</summary>
        private void OnTimerTick()
        {
            // A tick that still arrives after a stop, or after time is up, adds nothing.
            if (!TimerIsActive || TimeIsUp)
                return;

            // Setting Duration recomputes RemainingDuration, which may pause the timer.
            Duration += _timerTickSec;
            UpdateView(TimerIsActive);
        }

        /// <summary> Event when user tap on timer. Changes status of timer. </summary>
        public void ChangeTimerStatus(object sender, EventArgs e)
        {
            // Once a limited timer is running, the user cannot stop it and only sees a toast.
            if (IsTimeLimited && TimerIsActive)
            {
                UserDialogs.Instance.Toast(AppResources.ResourceManager.GetString("timercontrol_toast_timercannotstop"));
                return;
            }

            // After time is up, the user cannot start the timer again.
            if (TimeIsUp)
            {
                UserDialogs.Instance.Toast(AppResources.ResourceManager.GetString("timercontrol_toast_timeisup"));
                return;
            }

            TimerIsActive = !TimerIsActive;
            // A user toggle records Start or Stop, while the overload below records Working when
            // asked to start.
            TimerStatus = TimerIsActive ? TimerStatusEnum.Start : TimerStatusEnum.Stop;
        }

        /// <summary> Change status of the timer to specific.</summary> 
        public void ChangeTimerStatus(TimerStatusEnum timerStatus)
        {
            switch (timerStatus)
            {
                case TimerStatusEnum.Start:
                    if (TimeIsUp)
                        UserDialogs.Instance.Toast(AppResources.ResourceManager.GetString("timercontrol_toast_timeisup"));
                    else
                        TimerIsActive = true;
                    TimerStatus = TimerStatusEnum.Working;
                    break;
                case TimerStatusEnum.Stop:
                    // Stop clears Duration, which also brings RemainingDuration back to the full
                    // limit.
                    TimerIsActive = false;
                    TimerStatus = TimerStatusEnum.Stop;
                    Duration = TimeSpan.Zero;
                    break;
                case TimerStatusEnum.Pause:
                    // Pause keeps Duration, so a later start continues from the same elapsed time.
                    TimerIsActive = false;
                    TimerStatus = TimerStatusEnum.Pause;
                    break;
                default:
                    // Any other value acts like Stop but leaves TimerStatus as it was.
                    TimerIsActive = false;
                    Duration = TimeSpan.Zero;
                    break;
            }
        }
    }
}
