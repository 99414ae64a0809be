/*
 * Lists the solutions of one test and routes a tapped question either to its video in the browser
 * or to the image solution page. Prepare stores the test, and both Initialize and FetchQuestions
 * load the list through the book service. Assigning SolutionList updates IsNotFound and clears
 * IsRefreshing, so a refresh ends whenever a new list is set. Selection prefers the video over the
 * image and shows a toast when neither is available.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
	public class QuestionPickerViewModel : BaseViewModel<SolutionTestModel>
	{
	    private IBookService _bookService;


		#region Constructor

		public QuestionPickerViewModel(
			IBookService bookService,
			IMvxNavigationService navigationService)
		{
			_bookService = bookService;
			_navigationService = navigationService;
		}

		#endregion


		#region Observable Properties

		private bool _isRefreshing;
		public bool IsRefreshing
		{
			get => _isRefreshing;
			set
			{
				if (_isRefreshing == value)
					return;

				SetProperty(ref _isRefreshing, value);
			}
		}

		private bool _isNotFound;
		public bool IsNotFound
		{
			get => _isNotFound;
			set
			{
				if (_isNotFound == value)
					return;

				SetProperty(ref _isNotFound, value);
			}
		}

		#endregion


		#region Overrides

		public override async Task Initialize()
		{
			await LoadInitialData();
		}

		/// <summary>
		/// Reads Test.TestId and Test.BookLetType, so Prepare must have set Test first. A null
		/// result from the service becomes an empty list. A new collection is built on every load,
		/// and ObservableCollection compares by reference, so the SolutionList setter never returns
		/// early and IsRefreshing is reset each time.
		/// </summary>
		private async Task LoadInitialData()
		{
			await Task.Delay(50);

			var list = await _bookService.GetTestSolutionsAsync(Test.TestId, Test.BookLetType) ?? new List<SolutionModel>();

			SolutionList = new ObservableCollection<SolutionModel>(list);
		}

		#endregion


		#region ICommands

		/// <summary>
		/// Each read of this property builds a new Command, which runs the same loader that
		/// Initialize uses.
		/// </summary>
		public ICommand FetchQuestions => new Command(async () => await LoadInitialData());

		/// <summary>
		/// A question with both an approved video and an image solution opens the video.
		/// SolutionType is set to Image only on the image path, before navigating.
		/// </summary>
		public ICommand QuestionSelectedCommand => new Command<SolutionModel>(async selectedQuestion =>
		{
			if (selectedQuestion.IsVideoApproved)
			{
				ToVideoSolutionCommand.Execute(selectedQuestion);
			}
			else if (selectedQuestion.HasImageSolution)
			{
				selectedQuestion.SolutionType = SolutionType.Image;
				ToImageSolutionCommand.Execute(selectedQuestion);
			}
			else
			{
				UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
			}
		});

		/// <summary>
		/// Checks HasImageSolution again, so the command also works when it is bound directly. It
		/// passes id 0 together with the solution, so the image page has its data and skips the
		/// service call.
		/// </summary>
		public ICommand ToImageSolutionCommand => new Command<SolutionModel>(async selectedQuestion =>
		{
			if (selectedQuestion.HasImageSolution)
			{
				await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, selectedQuestion));
			}
			else
			{
				UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
			}
		});

		public ICommand ToVideoSolutionCommand => new Command<SolutionModel>(async selectedQuestion =>
		{
			if (selectedQuestion.IsVideoApproved)
			{
				await Xamarin.Essentials.Browser.OpenAsync(selectedQuestion.ShowVideoUrl, new BrowserLaunchOptions
				{
					LaunchMode = BrowserLaunchMode.SystemPreferred,
					TitleMode = BrowserTitleMode.Hide,
					Flags = BrowserLaunchFlags.LaunchAdjacent,
				});
			}
			else
			{
				UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
			}
		});

		#endregion


		#region Observable Properties

		private SolutionTestModel _test;
		public SolutionTestModel Test
		{
			get => _test;
			set
			{
				if (Equals(_test, value))
					return;

				_test = value;
				RaisePropertyChanged(() => Test);
			}
		}

		private string _testTitle;
		public string TestTitle
		{
			get => _testTitle;
			set
			{
				if (string.Equals(_testTitle, value, StringComparison.Ordinal))
					return;

				_testTitle = value;
				RaisePropertyChanged(() => TestTitle);
			}
		}

		private ObservableCollection<SolutionModel> _solutionList;
		public ObservableCollection<SolutionModel> SolutionList
		{
			get => _solutionList;
			set
			{
				if (Equals(_solutionList, value))
					return;

				SetProperty(ref _solutionList, value);
				// For example, a service that returns null yields an empty collection here, so
				// IsNotFound becomes true and the page can show its empty state.
				IsNotFound = (null == value) || !value.Any();
				IsRefreshing = false;
			}
		}

		private int _questionId;
		public int QuestionId
		{
			get => _questionId;
			set
			{
				if (_questionId == value)
					return;

				_questionId = value;
				RaisePropertyChanged(() => QuestionId);
			}
		}

		#endregion

		public override void Prepare(SolutionTestModel param)
		{
			Test = param;
		}

		#region ICommands

		public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

		#endregion
	}
}
