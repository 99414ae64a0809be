/*
 * Shows the published solutions for one test and lets the user step through them. Prepare stores
 * the test id and optional question id from the navigation tuple. Initialize then starts
 * FetchSolutionList inside an MvxNotifyTask, so the view can bind to the load's progress. Every
 * selection goes through SelectSolution, which sets the current, previous and next solutions from
 * the list position, highlights the selected entry and hands the current solution to
 * OnSolutionChange. SolutionSelectedCommand, PrevCommand and NextCommand all lead into that one
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionPreviewViewModel : BaseViewModel<Tuple<int, int?>>
    {
        private readonly IBookService _bookService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Called at the end of each SelectSolution with the newly current solution; while it is
        /// null, no one is notified.
        /// </summary>
        private Action<SolutionModel> _onSolutionChange;
        private MvxNotifyTask _loadInitialDataTask;
        private SolutionModel _currentSolution;
        private SolutionModel _nextQuestion;
        private SolutionModel _prevQuestion;
        private List<SolutionModel> _solutionList;
        private int _testId;
        private int? _questionId;

        /// <summary>
        /// A changed callback re-raises PrevCommand and NextCommand, and because each read of those
        /// properties builds a new Command, bindings pick up fresh instances.
        /// </summary>
        public Action<SolutionModel> OnSolutionChange
        {
            get => _onSolutionChange;
            set
            {
                if (Equals(_onSolutionChange, value))
                    return;
                _onSolutionChange = value;
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(OnSolutionChange));
            }
        }

        public SolutionPreviewViewModel(IBookService bookService, IMvxNavigationService navigationService)
        {
            _bookService = bookService;
            _navigationService = navigationService;
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                    return;
                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        /// <summary>
        /// Returns at once while the load keeps running inside the MvxNotifyTask. In MvvmCross,
        /// Prepare runs before Initialize, so TestId is already set when FetchSolutionList reads
        /// it.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(FetchSolutionList());
            return Task.FromResult(0);
        }

        /// <summary>
        /// Loads the solutions for TestId. If the result is empty, the view model closes itself and
        /// shows a toast once the close has finished. A null result would make Any throw.
        /// </summary>
        async Task FetchSolutionList()
        {
            SolutionList = await _bookService.GetTestSolutionsAsync(TestId);
            if (!SolutionList.Any())
            {
                await _navigationService.Close(this).ContinueWith(res =>
                    UserDialogs.Instance.Toast("Çözüm yayınlanmamış!"));
            }

            ToSelectQuestionCommand.Execute(null);
        }

        public ICommand ToSelectQuestionCommand
        {
            get
            {
#pragma warning disable 1998
                return new Command(async () =>
#pragma warning restore 1998
                {
                });
            }
        }


        /// <summary>
        /// HasPrev and HasNext compare against the current solution, so they and the navigation
        /// commands are refreshed whenever it changes.
        /// </summary>
        public SolutionModel CurrentSolution
        {
            get => _currentSolution;
            set
            {
                if (Equals(_currentSolution, value))
                    return;
                _currentSolution = value;
                RaisePropertyChanged(nameof(HasPrev));
                RaisePropertyChanged(nameof(HasNext));
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(CurrentSolution));
            }
        }

        public SolutionModel NextSolution
        {
            get => _nextQuestion;
            set
            {
                if (Equals(_nextQuestion, value))
                    return;
                _nextQuestion = value;
                RaisePropertyChanged(nameof(HasNext));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(NextSolution));
            }
        }

        public SolutionModel PrevSolution
        {
            get => _prevQuestion;
            set
            {
                if (Equals(_prevQuestion, value))
                    return;
                _prevQuestion = value;
                RaisePropertyChanged(nameof(HasPrev));
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(PrevSolution));
            }
        }

        public List<SolutionModel> SolutionList
        {
            get => _solutionList;
            set
            {
                if (Equals(_solutionList, value))
                    return;
                _solutionList = value;
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(SolutionList));
            }
        }

        /// <summary>
        /// True only when a neighbour exists and differs from the current item.
        /// </summary>
        public bool HasPrev => PrevSolution != null && CurrentSolution != PrevSolution;
        public bool HasNext => NextSolution != null && CurrentSolution != NextSolution;

        public int TestId
        {
            get => _testId;
            set
            {
                if (_testId == value)
                    return;
                _testId = value;
                RaisePropertyChanged(nameof(TestId));
            }
        }

        public int? QuestionId
        {
            get => _questionId;
            set
            {
                if (Equals(_questionId, value))
                    return;
                _questionId = value;
                RaisePropertyChanged(nameof(QuestionId));
            }
        }


        /// <summary>
        /// Item1 is the test id and Item2 the optional question id; both are only stored here.
        /// </summary>
        public override void Prepare(Tuple<int, int?> model)
        {
            TestId = model.Item1;
            QuestionId = model.Item2;
        }

        /// <summary>
        /// Neighbours come from the list position. With three solutions and index 0, prevIndex -1
        /// gives no previous and nextIndex 1 gives the second. With index 2, prevIndex 1 gives the
        /// second and nextIndex 3 gives no next. A solution not in the list has index -1, so both
        /// neighbours become null.
        /// </summary>
        private Task SelectSolution(SolutionModel selectedSolution)
        {
            var index = SolutionList.IndexOf(selectedSolution);
            CurrentSolution = selectedSolution;
            var prevIndex = index - 1;
            if (prevIndex < 0 || prevIndex >= SolutionList.Count)
                PrevSolution = null;
            else
                PrevSolution = SolutionList[prevIndex];
            var nextIndex = index + 1;
            // The nextIndex > 0 test covers the not-found case, where index -1 makes nextIndex 0,
            // which would otherwise point at the first item.
            if (nextIndex > 0 && nextIndex < SolutionList.Count)
                NextSolution = SolutionList[nextIndex];
            else
                NextSolution = null;
            // Only entries sharing the selected QuestionId get the primary color; every other
            // entry is reset to transparent, so an earlier highlight does not linger.
            SolutionList.ForEach(c =>
            {
                c.CurrentSolutionColor = c.QuestionId == selectedSolution.QuestionId
                    ? AppColors.PrimaryColor
                    : Xamarin.Forms.Color.Transparent;
            });
            // A video URI that is missing or not an .mp4 marks the solution as NoSolution before
            // listeners see it. This changes the model object held in the list itself.
            if (CurrentSolution.VideoUri.Uri == null || !CurrentSolution.VideoUri.Uri.EndsWith(".mp4"))
            {
                CurrentSolution.SolutionType = Enums.SolutionType.NoSolution;
            }
            OnSolutionChange?.Invoke(CurrentSolution);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the tapped SolutionModel as its parameter and selects it.
        /// </summary>
        public ICommand SolutionSelectedCommand
        {
            get
            {
#pragma warning disable 1998
                return new Command<SolutionModel>(async solution => { await SelectSolution(solution); });
#pragma warning restore 1998
            }
        }

        /// <summary>
        /// Reads PrevSolution when the command runs, not when it is built; HasPrev tells whether
        /// there is a previous solution to move to.
        /// </summary>
        public ICommand PrevCommand
        {
            get
            {
                return new Command(() => { SelectSolution(PrevSolution); });
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new Command(() => { SelectSolution(NextSolution); });
            }
        }
    }
}
