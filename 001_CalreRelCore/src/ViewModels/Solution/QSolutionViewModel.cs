/*
 * Loads and shows the solution for one question. Prepare stores the navigation parameter as
 * QuestionId, and Initialize then passes it to the book service and puts the result in
 * CurrentSolution. CloseCommand closes this view model through the navigation service.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;


namespace CalreRel.Core.ViewModels.Solution
{
    public class QSolutionViewModel : BaseViewModel<int>
    {
        readonly IBookService _bookService;
        readonly IMvxNavigationService _navigationService;

        public QSolutionViewModel(IBookService bookService, IMvxNavigationService navigationService)
        {
            _bookService = bookService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so QuestionId already holds the passed id
        /// here; if it was never set, the lookup uses 0.
        /// </summary>
        public override async Task Initialize()
        {
            CurrentSolution = await _bookService.GetQSolution(QuestionId);
        }


        SolutionModel _currentSolution;
        public SolutionModel CurrentSolution
        {
            get => _currentSolution;
            set
            {
                // An equal value returns early, so no change notification is raised.
                if (Equals(_currentSolution, value))
                    return;

                SetProperty(ref _currentSolution, value);
            }
        }

        int _questionId;
        public int QuestionId
        {
            get => _questionId;
            set
            {
                // An unchanged id raises no notification.
                if (_questionId == value)
                    return;

                _questionId = value;
                RaisePropertyChanged(() => QuestionId);
            }
        }

        public override void Prepare(int questionId) => QuestionId = questionId;

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));
    }
}
