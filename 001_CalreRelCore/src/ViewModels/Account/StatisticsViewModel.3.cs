/*
 * Supplies a statistics screen with the signed-in user and a set of demo charts of monthly points.
 * Initialize copies the current user from the work context and builds one array of eight fixed
 * entries. All six chart types share that array, exposed as a FlowObservableCollection for a flow
 * list view. The values are hard-coded in the method, so the charts show the same data each time
 * Initialize runs. A command navigates onward to the password change screen.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;

using CalreRel.Core.AppContext;
using CalreRel.Core.Extensions;
using CalreRel.Core.Models;
using CalreRel.Core.Services;

using DevOmr.Core.Helpers;

using FFImageLoading;

using Microcharts;
using MvvmHelpers;

using MvvmCross.Navigation;

using Xamarin.Forms;
using Xamarin.Essentials;
using SkiaSharp;
using MvvmCross.ViewModels;
using DLToolkit.Forms.Controls;

using Entry = Microcharts.Entry;

namespace CalreRel.Core.ViewModels.Account
{
    public class StatisticsViewModel : MvxViewModel
    {
        #region Fields

        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly IWorkContext _workContext;

        /// <summary>
        /// Assigned from the work context during Initialize and null until then.
        /// </summary>
        private CurrentUser currentUser;
        private FlowObservableCollection<Chart> _userPointsChart;

        #endregion

        #region Constructors

        public StatisticsViewModel(IMvxNavigationService navigationService,
            IAccountService accountService,
            IWorkContext workContext) :
                base()
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _workContext = workContext;
        }


        #endregion

        #region Properties


        public CurrentUser CurrentUser
        {
            get { return currentUser; }
            set
            {
                // This is object.Equals, so unless CurrentUser overrides equality, only assigning
                // the same instance skips the notification.
                if (Equals(currentUser, value))
                {
                    return;
                }

                currentUser = value;
                RaisePropertyChanged(() => CurrentUser);
            }
        }

        public FlowObservableCollection<Chart> UserPointsChart
        {
            get => _userPointsChart;
            set
            {
                if (Equals(_userPointsChart, value))
                {
                    return;
                }
                // SetProperty repeats the equality test and raises the change notification when it
                // stores the value.
                SetProperty(ref _userPointsChart, value);
            }
        }


        #endregion

        /// <summary>
        /// Runs synchronously and returns an already completed task, because the chart data is
        /// built in memory with no service calls.
        /// </summary>
        public override Task Initialize()
        {
            CurrentUser = _workContext.CurrentUser;

            // pnt is a running total. Each entry after the first reassigns it by a step inside its
            // constructor argument, giving 200, 270, 220, 310, 240, 340, 320 and 350.
            int pnt = 200;
            var entries = new[] {
                new Entry(pnt)
                {
                    // The constructor argument is evaluated before the object initializer, so
                    // ValueLabel's (pnt = pnt) reads the value just passed in and the label
                    // matches the entry's value. The labels are the Turkish month names for
                    // January through August.
                    Label = "Ocak",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#1abc9c")
                },
                new Entry(pnt = pnt + 70)
                {
                    Label = "Şubat",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#2ecc71")
                },
                new Entry(pnt  = pnt- 50)
                {
                    Label = "Mart",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#3498db")
                },
                new Entry(pnt = pnt + 90)
                {
                    Label = "Nisan",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#9b59b6")
                },
                new Entry(pnt = pnt - 70)
                {
                    Label = "Mayıs",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#34495e")
                },
                new Entry(pnt = pnt + 100)
                {
                    Label = "Haziran",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#f1c40f")
                },
                new Entry(pnt = pnt - 20)
                {
                    Label = "Temmuz",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#e67e22")
                },
                new Entry(pnt = pnt + 30)
                {
                    Label = "Ağustos",
                    ValueLabel = (pnt = pnt).ToString(),
                    Color = SKColor.Parse("#e74c3c")
                }};

            // All six charts reference the same entries array, so changing one entry changes it in
            // every chart.
            UserPointsChart = new FlowObservableCollection<Chart>()
            {
                new BarChart() {Entries = entries, LabelTextSize=25f },
                new PointChart() { Entries = entries,LabelTextSize=25f },
                new LineChart() { Entries = entries,LabelTextSize=25f },
                new DonutChart() { Entries = entries,LabelTextSize=25f },
                new RadialGaugeChart() {Entries = entries,LabelTextSize=25f },
                new RadarChart() {Entries = entries,LabelTextSize=25f },
            };

            return Task.FromResult(0);

        }

        #region Commands

        /// <summary>
        /// The expression body builds a new Command each time the property is read, and its lambda
        /// awaits navigation to ChangePasswordViewModel.
        /// </summary>
        public ICommand ChangePasswordAsyncCommand => new Command(async () =>
                await _navigationService.Navigate<ChangePasswordViewModel>());

        #endregion



    }
}
