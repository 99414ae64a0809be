/*
 * Holds the lesson-grouped answers of a finished exam for display, received once through Prepare,
 * and turns user actions into navigation. Prepare stores the groups through the GroupedQuestions
 * setter so that bound views are notified. CloseCommand dismisses this view model, and
 * ShowSolutionCommand opens the solution screen for the tapped answer's question.
 */
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmHelpers;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    public partial class ExamResultDetailViewModel : BaseViewModel<ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>>
    {
        public ExamResultDetailViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public override void Prepare(ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>> groupedQuestions)
        {
            GroupedQuestions = groupedQuestions;
        }

        public ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>> GroupedQuestions
        {
            get { return _groupedQuestions; }
            set
            {
                // object.Equals also handles null, so assigning the same collection or null twice
                // changes nothing.
                if (Equals(GroupedQuestions, value)) return;

                SetProperty(ref _groupedQuestions, value);
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                // Each read of the property builds a new Command instance.
                return new Command(async () =>
                {
                    await _navigationService.Close(this);
                });
            }
        }

        public ICommand ShowSolutionCommand
        {
            get
            {
                return new Command<UserAnswerModel>(async (userAnswer) =>
                {
                    // Only the question id is passed on, as the int parameter of
                    // QSolutionViewModel.
                    await _navigationService.Navigate<QSolutionViewModel, int>(userAnswer.QuestionId);
                });
            }
        }
    }
}
