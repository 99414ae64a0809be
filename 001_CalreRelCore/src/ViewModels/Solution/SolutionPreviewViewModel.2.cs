/*
 * Loads the solutions of one test and lets the user step through them one at a time. Prepare
 * stores the test id and optional question id from the navigation tuple, and Initialize then
 * starts the fetch in the background, which reads TestId. Once the list arrives, each item is
 * given a selection command and the first item is selected. Every selection path, including the
 * per-item command and the Prev and Next commands, runs through SelectSolution, which sets the
 * current item and its neighbours, recolors the list and notifies the optional OnSolutionChange
 * callback.
 */
using MvvmCross.Navigation;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using MvvmCross.ViewModels;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionPreviewViewModel : BaseViewModel<Tuple<int, int?>>
    {
        /// <summary>
        /// Setting the callback also raises the Prev and Next command properties, so bindings read
        /// those getters again and get new command instances.
        /// </summary>
        public Action<SolutionModel> OnSolutionChange
        {
            get => _onSolutionChange;
            set
            {
                if (Equals(_onSolutionChange, value)) return;

                _onSolutionChange = value;
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => OnSolutionChange);
            }
        }

        public SolutionPreviewViewModel(IBookService bookService)
        {
            _bookService = bookService;
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value)) return;

                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        public override Task Initialize()
        {
            // Wrapping the fetch in MvxNotifyTask lets the view bind to its progress and errors,
            // and Initialize returns at once without waiting for the load.
            LoadInitialDataTask = MvxNotifyTask.Create(FetchSolutionList());
            return Task.FromResult(0);
        }

        private async Task FetchSolutionList()
        {
            SolutionList = await _bookService.GetTestSolutionsAsync(TestId);
            // Each item reads the getter separately, so each one gets its own Command that points
            // back at SelectSolution.
            SolutionList.ForEach(c => { c.SolutionSelectedCommand = SolutionSelectedCommand; });
            // On an empty result, FirstOrDefault gives null, and selection then leaves all three
            // slots null and invokes the callback with null.
            await SelectSolution(SolutionList.FirstOrDefault());
        }

        public SolutionModel CurrentSolution
        {
            get => _currentSolution;
            set
            {
                if (Equals(_currentSolution, value)) return;

                _currentSolution = value;
                RaisePropertyChanged(() => HasPrev);
                RaisePropertyChanged(() => HasNext);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => CurrentSolution);
            }
        }

        public SolutionModel NextSolution
        {
            get => _nextSolution;
            set
            {
                if (Equals(_nextSolution, value)) return;

                _nextSolution = value;
                RaisePropertyChanged(() => HasNext);
                RaisePropertyChanged(() => NextCommand);                
                RaisePropertyChanged(() => NextSolution);
            }
        }

        public SolutionModel PrevSolution
        {
            get => _prevSolution;
            set
            {
                if (Equals(_prevSolution, value)) return;

                _prevSolution = value;
                RaisePropertyChanged(() => HasPrev);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => PrevSolution);
            }
        }

        public List<SolutionModel> SolutionList
        {
            get => _solutionList;
            set
            {
                if (Equals(_solutionList, value)) return;

                _solutionList = value;
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => SolutionList);
            }
        }

        /// <summary>
        /// This is false when there is no previous item, and also when the previous item compares
        /// equal to the current one.
        /// </summary>
        public bool HasPrev => PrevSolution != null && CurrentSolution != PrevSolution;

        public bool HasNext => NextSolution != null && CurrentSolution != NextSolution;

        public int TestId
        {
            get => _testId;
            set
            {
                if (_testId == value) return;

                _testId = value;
                RaisePropertyChanged(() => TestId);
            }
        }

        public int? QuestionId
        {
            get => _questionId;
            set
            {
                if (_questionId == value) return;

                _questionId = value;
                RaisePropertyChanged(() => QuestionId);
            }
        }

        public override void Prepare(Tuple<int, int?> model)
        {
            TestId = model.Item1;
            QuestionId = model.Item2;
        }

        private Task SelectSolution(SolutionModel selectedSolution)
        {
            // IndexOf gives -1 when the item is not in the list. For a list of three, selecting
            // index 0 gives prev -1 (null) and next 1. Selecting index 2 gives prev 1 and next 3,
            // which is past the end, so next is null.
            var currentIndex = SolutionList.IndexOf(selectedSolution);

            CurrentSolution = selectedSolution;

            var prevIndex = currentIndex - 1;

            if (prevIndex < 0 || prevIndex >= SolutionList.Count)
                PrevSolution = null;
            else
                PrevSolution = SolutionList[prevIndex];

            var nextIndex = currentIndex + 1;

            // The `<= 0` test means an item that is not in the list (index -1, so next 0) gets no
            // next item instead of the first one.
            if (nextIndex <= 0 || nextIndex >= SolutionList.Count)
                NextSolution = null;
            else
                NextSolution = SolutionList[nextIndex];

            // Highlighting matches on QuestionId rather than on the instance, so every solution
            // that shares the selected item's question id turns the primary color.
            SolutionList.ForEach(c => { c.CurrentSolutionColor = (c.QuestionId == selectedSolution.QuestionId ? AppColors.PrimaryColor : Color.Transparent);
            });

            // The callback runs last, after the current item, its neighbours and the colors are
            // all updated.
            OnSolutionChange?.Invoke(CurrentSolution);

            return Task.CompletedTask;
        }

        public ICommand SolutionSelectedCommand
        {
            get
            {
                // A new Command is built on every read, which is why the setters above re-raise
                // the command properties.
                return new Command<SolutionModel>(async (SolutionModel solution) => await SelectSolution(solution));
            }
        }

        public ICommand PrevCommand
        {
            get
            {
                // The Task from SelectSolution is dropped here; it finishes synchronously anyway.
                return new Command(() => SelectSolution(PrevSolution));
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new Command(() => SelectSolution(NextSolution));
            }
        }
        #region private vars
        private Action<SolutionModel> _onSolutionChange;
        private MvxNotifyTask _loadInitialDataTask;
        private SolutionModel _currentSolution;
        private SolutionModel _nextSolution;
        private SolutionModel _prevSolution;
        /// <summary>
        /// The list starts out empty rather than null, so anything that reads it before the fetch
        /// finishes sees no items.
        /// </summary>
        private List<SolutionModel> _solutionList = new List<SolutionModel>();
        private readonly IBookService _bookService;
        private int _testId;
        private int? _questionId;
        #endregion
    }
}
