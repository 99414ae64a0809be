/*
 * Shows the solutions of exam questions one at a time and lets the user step backward and forward
 * or jump to any question. Prepare keeps only questions that have a solution, hands each one this
 * view model's selection command and selects the starting question. Every later selection runs
 * through SelectQuestion, which sets the current question and its neighbours, highlights the
 * current one and notifies OnSolutionChange. Prepare must run before any command, since
 * SelectQuestion reads QuestionList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Exam;
using MvvmCross.Navigation;
using MvvmHelpers;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionViewModel : BaseViewModel<Tuple<List<QuestionModel>,QuestionModel>>
    {
        /// <summary>
        /// Callback told of each new current question once SelectQuestion has updated the
        /// neighbours and highlight. Setting it also re-raises the Prev and Next commands so bound
        /// views fetch them again.
        /// </summary>
        public Action<QuestionModel> OnSolutionChange
        {
            get => _onSolutionChange;
            set
            {
                if (Equals(_onSolutionChange, value))
                {
                    return;
                }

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

        #region Properties

        private QuestionModel _currentQuestion;
        private QuestionModel _nextQuestion;
        private QuestionModel _prevQuestion;
        private List<QuestionModel> _questionList;

        public QuestionModel CurrentQuestion
        {
            get => _currentQuestion;
            set
            {
                if (Equals(_currentQuestion, value))
                {
                    return;
                }

                // HasPrev and HasNext both compare against the current question, so they are
                // re-raised whenever it changes, not only when the neighbours do.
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
                {
                    return;
                }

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
                {
                    return;
                }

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
                {
                    return;
                }
            
                _questionList = value;
                RaisePropertyChanged(nameof(PrevCommand));
                RaisePropertyChanged(nameof(NextCommand));
                RaisePropertyChanged(nameof(QuestionList));
            }
        }

        /// <summary>
        /// False at the first question, where PrevQuestion is null, and also when the neighbour is
        /// the same object as the current question.
        /// </summary>
        public bool HasPrev => PrevQuestion != null && CurrentQuestion!=PrevQuestion;

        public bool HasNext => NextQuestion != null && CurrentQuestion!=NextQuestion;
        #endregion
        
        private Action<QuestionModel> _onSolutionChange;
        public override void Prepare(Tuple<List<QuestionModel>,QuestionModel> model)
        {
            // After this filter the list holds only questions with solutions, so the indexes in
            // SelectQuestion count those alone; an input of 5 questions with 3 solutions gives a
            // list of 3.
            QuestionList= model.Item1.Where(c => c.HasSolution).ToList();
            // Each question receives its own Command instance, because the property getter creates
            // a new one per access; all of them route into SelectQuestion.
            QuestionList.ForEach(c=>c.SolutionSelectedCommand=SolutionSelectedCommand);
            // The starting question is looked up in the filtered list; if it has no solution it is
            // absent there and is shown with neither neighbour.
            SelectQuestion(model.Item2);
        }
        private string _soltuionVideoUrl;

        public string SoltuionVideoUrl
        {
            get => _soltuionVideoUrl;
            set
            {
                if (string.Equals(_soltuionVideoUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _soltuionVideoUrl = value;
                RaisePropertyChanged(nameof(SoltuionVideoUrl));
            }
        }


        private HtmlWebViewSource _htmlWebViewSource;

        public HtmlWebViewSource VideoSource
        {
            get => _htmlWebViewSource;
            set
            {
                if (Equals(_htmlWebViewSource, value))
                {
                    return;
                }

                _htmlWebViewSource = value;
                RaisePropertyChanged(nameof(VideoSource));
            }
        }
        private Task SelectQuestion(QuestionModel selectedQuestion)
        {
            // With the filtered list, this exits when the list is empty or nothing is selected,
            // leaving the previous selection untouched. PrevCommand and NextCommand pass null when
            // there is no neighbour, so they then do nothing.
            if (!QuestionList.Any(c => c.HasSolution) || selectedQuestion == null)
            {
                return Task.CompletedTask;
            }
            
            // IndexOf gives -1 when the question is not in the list, and the bounds checks below
            // then leave both neighbours null.
            int currentIndex = QuestionList.IndexOf(selectedQuestion);

            // Set before the neighbours, so HasPrev and HasNext are raised again as each neighbour
            // is assigned.
            CurrentQuestion = selectedQuestion;

            // With three questions, selecting index 0 gives prev -1, so there is no previous;
            // selecting index 2 gives prev 1.
            var prev = currentIndex - 1;
            if (prev < 0 || prev >= QuestionList.Count)
            {
                PrevQuestion = null;   
            }
            else
                PrevQuestion = QuestionList[prev];

           
            var next = currentIndex + 1;
            // next <= 0 is hit only when currentIndex is -1, meaning the question was not found.
            // Index 2 of three gives next 3, which equals Count, so there is no next.
            if (next <=0 || next >= QuestionList.Count)
            {
                NextQuestion = null;
            }
            else
                NextQuestion = QuestionList[next];
            
            // Matching is by QuestionId rather than by reference, so every question sharing the
            // selected id gets the primary colour and all others are reset to transparent.
            QuestionList.ForEach(c=>c.CurrentSolutionColor=c.QuestionId == selectedQuestion.QuestionId?AppColors.PrimaryColor:Color.Transparent);
            // Invoked last, so the callback sees the final neighbours and highlight.
            OnSolutionChange?.Invoke(CurrentQuestion);
            // All the work is synchronous; returning a completed task lets the selection command
            // await it, while PrevCommand and NextCommand call it without waiting.
            return Task.CompletedTask;
        }

        public ICommand SolutionSelectedCommand => new Command<QuestionModel>(async question =>
        {
            await SelectQuestion(question);
        });

        public ICommand PrevCommand => new Command(() =>
        {
            SelectQuestion(PrevQuestion);
        });

        public ICommand NextCommand => new Command(() =>
        {
            SelectQuestion(NextQuestion);
        });
    }
}
