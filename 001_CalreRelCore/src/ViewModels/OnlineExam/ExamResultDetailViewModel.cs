/*
 * Lists a user's exam answers grouped by lesson and opens the published solution for a chosen
 * question. Prepare stores the grouped answers. ShowSolutionCommand fetches the solution from the
 * book service and opens a video or image solution page, or shows a toast when neither exists.
 */
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using CalreRel.Core.Models;
using DLToolkit.Forms.Controls;
using MvvmCross.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    public partial class ExamResultDetailViewModel : BaseViewModel<ObservableCollection<MvvmHelpers.Grouping<PreviewExamResultLessonModel, UserAnswerModel>>>
    {
        private IBookService _bookService;
        /// <summary>
        /// Each group's key is a lesson result and its items are that lesson's user answers.
        /// </summary>
        private ObservableCollection<Grouping<PreviewExamResultLessonModel,UserAnswerModel>> _groupedQuestions;


        public ExamResultDetailViewModel(IMvxNavigationService navigationService, IBookService bookService)
        {
            _navigationService = navigationService;
            _bookService = bookService;
        }

        public override void Prepare(ObservableCollection<MvvmHelpers.Grouping<PreviewExamResultLessonModel, UserAnswerModel>> groupedQuestions)
        {
            GroupedQuestions = groupedQuestions;
        }

        public ObservableCollection<MvvmHelpers.Grouping<PreviewExamResultLessonModel, UserAnswerModel>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(_groupedQuestions, value)) return;
                SetProperty(ref _groupedQuestions, value);
            }
        }

        public ICommand CloseCommand => new Command(CloseView);

        async void CloseView()
        {
            await _navigationService.Close(this);
        }

        public ICommand ShowSolutionCommand => new Command<UserAnswerModel>(ShowSolution);
        
        async void ShowSolution(UserAnswerModel userAnswer)
        {
            // The command parameter is the tapped answer, and its question id selects the
            // solution.
            SolutionModel item = await _bookService.GetQSolution(userAnswer.QuestionId);
            // Video takes precedence: a solution approved for video opens the video page even if
            // it also has an image solution.
            if (item.IsVideoApproved)
            {
                // Both solution pages take the same tuple shape, here with 0 as the first item.
                await _navigationService.Navigate<VideoSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0,item));
            }
            else if (item.HasImageSolution)
            {
                await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, item));
            }
            else
            {
                // Reached only when the solution has neither an approved video nor an image.
                UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
            }
        }
    }
}
