/*
 * Backs a statistics screen for the signed-in user. Initialize copies the current user from the
 * work context, builds one set of eight sample entries from a running total, and wraps that set in
 * six Microcharts chart types held in a FlowObservableCollection for display. A command navigates
 * to the password change screen.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Services.Interfaces;
using DLToolkit.Forms.Controls;
using Microcharts;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SkiaSharp;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Entry = Microcharts.Entry;

namespace CalreRel.Core.ViewModels.Account
{
	public partial class StatisticsViewModel : MvxViewModel
	{
		public StatisticsViewModel(IMvxNavigationService navigationService, IAccountService accountService, IWorkContext workContext)
		{
			// The services are stored for Initialize and the navigation command.
			_navigationService = navigationService;
			_accountService = accountService;
			_workContext = workContext;
		}

		public CurrentUser CurrentUser
		{
			get => _currentUser;
			set
			{
				if (Equals(_currentUser, value))
				{
					return;
				}

				_currentUser = value;

				RaisePropertyChanged();
			}
		}

		public FlowObservableCollection<Chart> UserPointsChart
		{
			get => _userPointsChart;
			set
			{
				if (Equals(UserPointsChart, value))
				{
					return;
				}

				// SetProperty stores the new collection and raises the change notification for
				// this property.
				SetProperty(ref _userPointsChart, value);
			}
		}

		public override Task Initialize()
		{
			CurrentUser = _workContext.CurrentUser;

			// This is the starting value of a running total that each later entry changes with a
			// compound assignment.
			var m_value = 200;

			// Each constructor argument is evaluated before its initializer runs, so ValueLabel
			// reads the already updated total. The values run 200, 270, 220, 310, 240, 340, 320,
			// 350, and each label matches its own entry.
			var chartEntries = new[]
			{
				new Entry(m_value)
				{
					Label = "Ocak",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#1abc9c")
				},
				new Entry(m_value += 70)
				{
					Label = "Şubat",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#2ecc71")
				},
				new Entry(m_value -= 50)
				{
					Label = "Mart",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#3498db")
				},
				new Entry(m_value += 90)
				{
					Label = "Nisan",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#9b59b6")
				},
				new Entry(m_value -= 70)
				{
					Label = "Mayıs",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#34495e")
				},
				new Entry(m_value += 100)
				{
					Label = "Haziran",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#f1c40f")
				},
				new Entry(m_value -= 20)
				{
					Label = "Temmuz",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#e67e22")
				},
				new Entry(m_value += 30)
				{
					Label = "Ağustos",
					ValueLabel = m_value.ToString(),
					Color = SKColor.Parse("#e74c3c")
				}
			};

			UserPointsChart = new FlowObservableCollection<Chart>
			{
				new BarChart
				{
					// All six charts share the same entries array, so they show identical data in
					// different forms.
					Entries = chartEntries,
					LabelTextSize = 25
				},
				new PointChart()
				{
					Entries = chartEntries,
					LabelTextSize = 25
				},
				new LineChart()
				{
					Entries = chartEntries,
					LabelTextSize = 25
				},
				new DonutChart()
				{
					Entries = chartEntries,
					LabelTextSize = 25
				},
				new RadialGaugeChart()
				{
					Entries = chartEntries,
					LabelTextSize = 25
				},
				new RadarChart()
				{
					Entries = chartEntries,
					LabelTextSize = 25
				},
			};

			// The work here is synchronous, so an already completed task is returned.
			return Task.FromResult(0);
		}

		/// <summary>
		/// Each read of this property builds a new Command, and its lambda awaits navigation to the
		/// password change view model.
		/// </summary>
		public ICommand ChangePasswordAsyncCommand => new Command(async () =>
		{
			await _navigationService.Navigate<ChangePasswordViewModel>();
		});
	}
}
