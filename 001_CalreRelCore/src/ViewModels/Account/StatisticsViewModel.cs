/*
 * Builds a statistics screen's data: when initialized, it copies the current user from the work
 * context and fills a bindable collection with six Microcharts charts that all draw one fixed
 * series of eight month-labelled entries. The view binds to the CurrentUser and UserPointsChart
 * properties, which raise change notifications when assigned. It also exposes a command that
 * navigates to the change-password view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.AppContext;
using CalreRel.Core.Services.Interfaces;
using DLToolkit.Forms.Controls;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Account
{
    public class StatisticsViewModel : MvxViewModel
    {
        #region Fields

        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly IWorkContext _workContext;
        private CurrentUser _currentUser;
        private FlowObservableCollection<Chart> _userPointsChart;

        #endregion

        #region Constructors

        public StatisticsViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
        }
        #endregion

        #region Properties

        public CurrentUser CurrentUser
        {
            get => _currentUser;
            set
            {
                // Skips the assignment and the property-changed notification when the same user,
                // by Equals, is set again.
                if (Equals(_currentUser, value)) return;
                _currentUser = value;
                RaisePropertyChanged(() => CurrentUser);
            }
        }

        public FlowObservableCollection<Chart> UserPointsChart
        {
            get => _userPointsChart;
            set => SetProperty(ref _userPointsChart, value);
        }
        #endregion

        #region Methods

        public override Task Initialize()
        {
            // Assigned through the property so the view is notified of the user taken from the
            // shared work context.
            CurrentUser = _workContext.CurrentUser;

            // Each entry's value comes from the running total, because a compound assignment
            // yields the updated value; the ValueLabel interpolation runs after it, so label and
            // value match. Trace: 200, 270, 220, 310, 240, 340, 320, 350.
            var count = 200;
            var entries = new[]
            {
                new ChartEntry(count) { Label = "Ocak", ValueLabel = $"{count}", Color = SKColor.Parse("#1abc9c")},
                new ChartEntry(count += 70) { Label = "Şubat", ValueLabel = $"{count}", Color = SKColor.Parse("#2ecc71")},
                new ChartEntry(count -= 50) { Label = "Mart", ValueLabel = $"{count}", Color = SKColor.Parse("#3498db")},
                new ChartEntry(count += 90) { Label = "Nisan", ValueLabel = $"{count}", Color = SKColor.Parse("#9b59b6")},
                new ChartEntry(count -= 70) { Label = "Mayıs", ValueLabel = $"{count}", Color = SKColor.Parse("#34495e")},
                new ChartEntry(count += 100) { Label = "Haziran", ValueLabel = $"{count}", Color = SKColor.Parse("#f1c40f")},
                new ChartEntry(count -= 20) { Label = "Temmuz", ValueLabel = $"{count}", Color = SKColor.Parse("#e67e22")},
                new ChartEntry(count += 30) { Label = "Ağustos", ValueLabel = $"{count}", Color = SKColor.Parse("#e74c3c")}
            };

            var items = new FlowObservableCollection<Chart>();

            // Every chart below reuses the same entries array, so changing one entry would change
            // all six charts.
            items.Add(new BarChart()
            {
                Entries = entries,
                LabelTextSize = 25
            });

            items.Add(new PointChart()
            {
                Entries = entries,
                LabelTextSize = 25
            });

            items.Add(new LineChart()
            {
                Entries = entries,
                LabelTextSize = 25
            });
            items.Add(new DonutChart()
            {
                Entries = entries,
                LabelTextSize = 25
            });

            items.Add(new RadialGaugeChart()
            {
                Entries = entries,
                LabelTextSize = 25
            });

            items.Add(new RadarChart()
            {
                Entries = entries,
                LabelTextSize = 25
            });

            // The finished collection is assigned in one step, so bound views get a single change
            // notification.
            UserPointsChart = items;
            // Nothing is awaited, so the initialization task is returned already completed.
            return Task.FromResult(0);
        }

        public ICommand ChangePasswordAsyncCommand
        {
            get
            {
                // The getter creates a new command on each read; executing it awaits navigation to
                // the change-password view model.
                return new Command(async () =>
                {
                    await _navigationService.Navigate<ChangePasswordViewModel>();
                });
            }
        }

        #endregion
    }
}
