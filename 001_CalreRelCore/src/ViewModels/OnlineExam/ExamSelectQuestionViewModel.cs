/*
 * Lets the user pick one exam question from a section-grouped list and returns the choice to the
 * screen that opened it. Prepare stores the passed grouped questions, current question and exam
 * string in bindable properties. Selecting a question closes the view model through the navigation
 * service with that question as its result, while the close command closes it without one.
 */
namespace CalreRel.Core.ViewModels.OnlineExam {
    using CalreRel.Core.Models.OnlineExam;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using MvvmHelpers;
using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Xamarin.Forms;

    public partial class ExamSelectQuestionViewModel : BaseViewModel<Tuple<ObservableCollection<MvvmHelpers.Grouping<ExamSection, ExamQuestion>>, ExamQuestion, string>, ExamQuestion> {
        private string _exam;
        private ObservableCollection<Grouping<ExamSection,ExamQuestion>> _groupedQuestions;
        private ExamQuestion _question;



        public ExamSelectQuestionViewModel(
            IMvxNavigationService navigationService) {

            _navigationService = navigationService;
        }
        public string Exam {
            get { return _exam; }
            set {
                // Ordinal comparison, so a value that differs only by letter case still counts as
                // a change.
                if (String.Equals(_exam, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _exam, value);
            }
        }

        public ExamQuestion Question {
            get { return _question; }
            set {
                if (Equals(_question, value))
                    return;

                SetProperty(ref _question, value);
            }
        }
        /// <summary>
        /// Tuple order matters: Item1 is the grouped list, Item2 the current question and Item3 the
        /// exam. A null tuple throws here.
        /// </summary>
        public override void Prepare(Tuple<ObservableCollection<MvvmHelpers.Grouping<ExamSection, ExamQuestion>>, ExamQuestion, string> param) {
            GroupedQuestions = param.Item1;
            Question = param.Item2;
            Exam = param.Item3;
        }

        /// <summary>
        /// Each read of this property builds a new Command, and the bound question parameter
        /// becomes the navigation result.
        /// </summary>
        public ICommand QuestionSelectedCommand
            => new Command<ExamQuestion>(async (selectedQuestion) => await _navigationService.Close(this, selectedQuestion));

        public ICommand CloseCommand
            => new Command(async () => await _navigationService.Close(this));

        async void CloseWithQuestion(ExamQuestion selectedQuestion) {
            await _navigationService.Close(this, selectedQuestion);
        }

        async void CloseWithoutQuestion() {            
            await _navigationService.Close(this);
        }

        public ObservableCollection<MvvmHelpers.Grouping<ExamSection, ExamQuestion>> GroupedQuestions {
            get { return _groupedQuestions; }
            set {
                // Collections compare by reference, so only a new instance notifies here.
                if (Equals(_groupedQuestions, value))
                    return;

                SetProperty(ref _groupedQuestions, value);
            }
        }
    }
}
