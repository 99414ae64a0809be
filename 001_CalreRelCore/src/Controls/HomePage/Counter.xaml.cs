/*
 * Displays a countdown's remaining days, hours and minutes, plus its name, in label text.
 * Assigning CountDown stores the value, raises a property change and, if the end date is still
 * ahead, starts the countdown and subscribes to its Ticked and Completed events. Each tick
 * rewrites the labels from RemainTime, and completion sets the three number labels to "0".
 */
using System;
using System.Threading.Tasks;
using CalreRel.Core.Models.CountDown;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Controls.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Counter
    {
        private Countdown _countDown;

        public Counter()
        {
            InitializeComponent();
        }

        public string CountDownDay
        {
            set => days.Text = value;
        }

        public string CountDownHour
        {
            set => hours.Text = value;
        }

        public string CountDownMinute
        {
            set => minutes.Text = value;
        }

        public string Header
        {
            set => headerLabel.Text = value;
        }

        public Countdown CountDown
        {
            get => _countDown;
            set
            {
                // The static Equals also handles null, so reassigning the same value skips a
                // second Start and duplicate handler subscriptions.
                if (Equals(_countDown, value))
                    return;

                _countDown = value;
                OnPropertyChanged();
                LoadCountDownAsync(_countDown);
            }
        }

        public Task LoadCountDownAsync(Countdown countdown)
        {
            // When EndDate is now or past, nothing starts and the labels keep their current text.
            if (countdown.EndDate > DateTime.Now)
            {
                countdown.Start(1);
                countdown.Ticked += OnCountdownTicked;
                countdown.Completed += OnCountdownCompleted;
            }

            return Task.CompletedTask;
        }

        private void OnCountdownTicked(Countdown countdown)
        {
            // These are TimeSpan components, not totals: 1 day 3 h 5 min shows 1, 3 and 5 rather
            // than 27 hours.
            CountDownDay = countdown.RemainTime.Days.ToString();
            CountDownHour = countdown.RemainTime.Hours.ToString();
            CountDownMinute = countdown.RemainTime.Minutes.ToString();
            Header = countdown.Name;
        }

        /// <summary>
        /// Header is not changed, so the last name shown by a tick stays visible.
        /// </summary>
        private void OnCountdownCompleted()
        {
            CountDownDay = "0";
            CountDownHour = "0";
            CountDownMinute = "0";
        }
    }
}
