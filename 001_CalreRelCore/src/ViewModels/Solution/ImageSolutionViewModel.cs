/*
 * Holds one question's solution for display and lets the page close itself. Navigation supplies a
 * question id and a solution through Prepare, and Initialize asks the book service for the
 * solution by that id only when none was supplied.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
	public class ImageSolutionViewModel : BaseViewModel<Tuple<int, SolutionModel>>
	{
	    private IBookService _bookService;


		#region Constructor

		public ImageSolutionViewModel(
			IBookService bookService,
			IMvxNavigationService navigationService)
		{
			_bookService = bookService;
			_navigationService = navigationService;
		}

		/// <summary>
		/// MvvmCross calls Prepare before Initialize, so this fetch by QuestionId happens only when
		/// the caller passed a null solution. The picker passes the tapped solution with id 0, so
		/// no fetch runs from there.
		/// </summary>
		public override async Task Initialize()
		{
			if (null == CurrentSolution)
				CurrentSolution = await _bookService.GetQSolution(QuestionId);
		}

		#endregion


		#region Observable Properties

		private SolutionModel _currentSolution;
		public SolutionModel CurrentSolution
		{
			get => _currentSolution;
			set
			{
				if (Equals(_currentSolution, value))
					return;

				SetProperty(ref _currentSolution, value);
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

		public override void Prepare(Tuple<int, SolutionModel> param)
		{
			QuestionId = param.Item1;
			CurrentSolution = param.Item2;
		}

		#region ICommands

		public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

		#endregion
	}
}
