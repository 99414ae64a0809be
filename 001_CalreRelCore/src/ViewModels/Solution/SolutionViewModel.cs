/*
 * Steps through the solutions of a set of exam questions passed in on navigation. Prepare keeps
 * only the questions flagged HasSolution, gives each one this view model's SolutionSelectedCommand
 * and selects the question passed as Item2. SelectQuestion sets the current, previous and next
 * questions by list position, highlights the current one by QuestionId and reports it through
 * OnSolutionChange. PrevCommand, NextCommand and each question's own command all lead into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Exam;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionViewModel : BaseViewModel<Tuple<List<QuestionModel>, QuestionModel>>
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Receives the current question after each selection. The first selection runs inside
        /// Prepare, so a handler assigned after Prepare does not see it.
        /// </summary>
        private Action<QuestionModel> _onSolutionChange;
        private QuestionModel _currentQuestion;
        private QuestionModel _nextQuestion;
        private QuestionModel _prevQuestion;
        private List<QuestionModel> _questionList;
        /// <summary>
        /// Set to an empty HtmlWebViewSource in the constructor, so VideoSource is not null before
        /// anything assigns it.
        /// </summary>
        private HtmlWebViewSource _htmlWebViewSource;

        public Action<QuestionModel> OnSolutionChange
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
        public SolutionViewModel(IMvxNavigationService navigationService)
        {
            _htmlWebViewSource = new HtmlWebViewSource();
            _navigationService = navigationService;
        }

        public QuestionModel CurrentQuestion
        {
            get => _currentQuestion;
            set
            {
                if (Equals(_currentQuestion, value))
                    return;
                _currentQuestion = value;
                RaisePropertyChanged(nameof(HasPrev));
                RaisePropertyChanged(nameof(HasNext));
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(CurrentQuestion));
            }
        }

        public QuestionModel NextQuestion
        {
            get => _nextQuestion;
            set
            {
                if (Equals(_nextQuestion, value))
                    return;
                _nextQuestion = value;
                RaisePropertyChanged(nameof(HasNext));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(NextQuestion));
            }
        }

        public QuestionModel PrevQuestion
        {
            get => _prevQuestion;
            set
            {
                if (Equals(_prevQuestion, value))
                    return;
                _prevQuestion = value;
                RaisePropertyChanged(nameof(HasPrev));
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(PrevQuestion));
            }
        }

        public List<QuestionModel> QuestionList
        {
            get => _questionList;
            set
            {
                if (Equals(_questionList, value))
                    return;
                _questionList = value;
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(QuestionList));
            }
        }

        public bool HasPrev => PrevQuestion != null && CurrentQuestion != PrevQuestion;
        public bool HasNext => NextQuestion != null && CurrentQuestion != NextQuestion;

        /// <summary>
        /// Filtering comes before the command is attached, so only questions with a solution get
        /// it. Item2 is selected even if it was filtered out, in which case it has no neighbours.
        /// </summary>
        public override void Prepare(Tuple<List<QuestionModel>, QuestionModel> model)
        {
            QuestionList = model.Item1
                .Where(c => c.HasSolution).ToList();
            QuestionList.ForEach(c => c.SolutionSelectedCommand = SolutionSelectedCommand);
            SelectQuestion(model.Item2);
        }

        public HtmlWebViewSource VideoSource
        {
            get => _htmlWebViewSource;
            set
            {
                if (Equals(_htmlWebViewSource, value))
                    return;
                _htmlWebViewSource = value;
                RaisePropertyChanged(nameof(VideoSource));
            }
        }

        private Task SelectQuestion(QuestionModel selectedQuestion)
        {
            // The list holds only HasSolution questions, so the Any check amounts to an empty-list
            // check. An empty list or a null question leaves all selection state unchanged.
            if (!QuestionList.Any(c => c.HasSolution) || selectedQuestion == null)
                return Task.CompletedTask;

            // For four questions with index 3, prevIndex 2 gives the third question and nextIndex
            // 4 is out of range, so NextQuestion becomes null and HasNext false.
            var index = QuestionList.IndexOf(selectedQuestion);
            CurrentQuestion = selectedQuestion;
            var prevIndex = index - 1;
            if (prevIndex < 0 || prevIndex >= QuestionList.Count)
                PrevQuestion = null;
            else
                PrevQuestion = QuestionList[prevIndex];
            var nextIndex = index + 1;
            // The nextIndex > 0 test keeps a question missing from the list (index -1) from
            // getting the first question as its next.
            if (nextIndex > 0 && nextIndex < QuestionList.Count)
                NextQuestion = QuestionList[nextIndex];
            else
                NextQuestion = null;

            // Only the question whose QuestionId matches the selection is highlighted; all others
            // are reset to transparent.
            QuestionList.ForEach(c =>
            {
                c.CurrentSolutionColor = c.QuestionId == selectedQuestion.QuestionId
                    ? AppColors.PrimaryColor
                    : Xamarin.Forms.Color.Transparent;
            });
            OnSolutionChange?.Invoke(CurrentQuestion);
            return Task.CompletedTask;
        }

        public ICommand SolutionSelectedCommand
        {
            get
            {
#pragma warning disable 1998
                // Handed to every question in Prepare, so each item selects itself by passing
                // itself as the parameter.
                return new Command<QuestionModel>(async question => { await SelectQuestion(question); });
#pragma warning restore 1998
            }
        }

        public ICommand PrevCommand
        {
            get
            {
                // Reads PrevQuestion when the command runs; a null value hits the early return in
                // SelectQuestion, so nothing changes.
                return new Command(() => { SelectQuestion(PrevQuestion); });
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new Command(() => { SelectQuestion(NextQuestion); });
            }
        }
    }
}
