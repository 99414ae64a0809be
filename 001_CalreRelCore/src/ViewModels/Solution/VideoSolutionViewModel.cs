/*
 * Shows one question's solution and can close itself. Prepare takes the question id and,
 * optionally, an already loaded solution. Initialize asks the book service for the solution only
 * when none was passed in, so it relies on Prepare having run first.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace CalreRel.Core.ViewModels.Solution
{
    public class VideoSolutionViewModel : BaseViewModel<Tuple<int, SolutionModel>>
    {
        private IBookService _bookService;


        public VideoSolutionViewModel(IBookService bookService,
            IMvxNavigationService navigationService)
        {
            _bookService = bookService;
            _navigationService = navigationService;
        }

        public override async Task Initialize()
        {
            // Skips the fetch when Prepare supplied a solution, so it is not loaded a second time.
            if (CurrentSolution != null) return;
            CurrentSolution = await _bookService.GetQSolution(QuestionId);
        }

        SolutionModel _CurrentSolution;
        public SolutionModel CurrentSolution
        {
            get { return _CurrentSolution; }
            set
            {
                if (Equals(_CurrentSolution, value)) return;
                SetProperty(ref _CurrentSolution, value);
            }
        }

        int _QuestionId;
        public int QuestionId
        {
            get { return _QuestionId; }
            set
            {
                if (_QuestionId == value) return;
                _QuestionId = value;
                RaisePropertyChanged(() => QuestionId);
            }
        }

        /// <summary>
        /// Item1 is the question id used for fetching; Item2 is a solution that may be null.
        /// </summary>
        public override void Prepare(Tuple<int, SolutionModel> param)
        {
            QuestionId = param.Item1;
            CurrentSolution = param.Item2;
        }

        /// <summary>
        /// Closes this view model through the navigation service; a new command is built on each
        /// read.
        /// </summary>
        public ICommand CloseCommand =>
        new Command(async () => await _navigationService.Close(this));
    }
}
