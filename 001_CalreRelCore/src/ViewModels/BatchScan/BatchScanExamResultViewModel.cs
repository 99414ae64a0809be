/*
 * Shows one stored exam result for a batch-scanned student. Navigation hands in a parameter
 * through Prepare, and Initialize then loads the result by its id. From that result it builds two
 * grouped collections for the view: lessons with their answers, and scores grouped by score type.
 * If loading returns null or throws, the screen closes itself. The commands read the same Param
 * and UserExamResult to share a text summary, delete the result and announce it through
 * MessagingCenter, open a question's solution, or move on to another screen.
 */
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.BatchScan
{
    public class BatchScanExamResultViewModel : BaseViewModel<BatchScanExamResultParam>
    {
        private IBatchScanService _batchScanService;
        private IBookService _bookService;
        private IExamService _examService;


        public BatchScanExamResultViewModel(IMvxNavigationService navigationService, IExamService examService, IBookService bookService, IBatchScanService batchScanService)
        {
            _navigationService = navigationService;
            _examService = examService;
            _bookService = bookService;
            _batchScanService = batchScanService;
        }

        BatchScanExamResultParam _param;
        public BatchScanExamResultParam Param
        {
            get => _param;
            set
            {
                // Skips the change notification when the new value equals the current one.
                if (Equals(_param, value)) return;
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        ExamResultModel _userExamResult;
        public ExamResultModel UserExamResult
        {
            get => _userExamResult;
            set
            {
                if (Equals(_userExamResult, value)) return;
                SetProperty(ref _userExamResult, value);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so Param is set by the time Initialize reads
        /// ExamResultId.
        /// </summary>
        public override void Prepare(BatchScanExamResultParam param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            try
            {
                // A null result is handled below by closing the screen instead of building empty
                // groups.
                UserExamResult = await _examService.GetExamResultById(Param.ExamResultId);
                if (UserExamResult != null)
                {
                    // Grouping each lesson by itself makes one group per distinct lesson, with
                    // that lesson as header and its own UserAnswers as items. For example, lessons
                    // A and B give two groups: A with A.UserAnswers and B with B.UserAnswers.
                    System.Collections.Generic.IEnumerable<MvvmHelpers.Grouping<PreviewExamResultLessonModel, UserAnswerModel>> questionsResultsGroup = UserExamResult.LessonModels.GroupBy(book => book).Select(classGroup => new MvvmHelpers.Grouping<PreviewExamResultLessonModel, UserAnswerModel>(classGroup.Key, classGroup.Key.UserAnswers));
                    GroupedQuestions = new ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>(questionsResultsGroup);

                    // Entries are grouped by the ScoreType value. The first entry of each group
                    // serves as header, and the group holds every entry of that type. For example,
                    // types X, X, Y give two groups: the first X entry heads both X entries, and Y
                    // stands alone.
                    System.Collections.Generic.IEnumerable<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> scoreResultsGroup = UserExamResult.ScoreTypeResults.GroupBy(scoretype => scoretype.ScoreType).Select(scoreTypeGroup => new Grouping<ScoreTypeResultModel, ScoreTypeResultModel>(scoreTypeGroup.FirstOrDefault(), scoreTypeGroup));
                    GroupedScores = new ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>>(scoreResultsGroup);
                }
                else
                    await _navigationService.Close(this);
            }
            catch (Exception e)
            {
                // The screen is closed before the exception is logged.
                await _navigationService.Close(this);
                e.Log();
            }
        }

        ObservableCollection<MvvmHelpers.Grouping<PreviewExamResultLessonModel, UserAnswerModel>> _groupedQuestions;
        public ObservableCollection<MvvmHelpers.Grouping<PreviewExamResultLessonModel, UserAnswerModel>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(_groupedQuestions, value)) return;
                SetProperty(ref _groupedQuestions, value);
            }
        }

        ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> _groupedScores;
        public ObservableCollection<Grouping<ScoreTypeResultModel, ScoreTypeResultModel>> GroupedScores
        {
            get => _groupedScores;
            set
            {
                if (Equals(_groupedScores, value)) return;
                SetProperty(ref _groupedScores, value);
            }
        }

        /// <summary>
        /// Each get of these expression-bodied properties builds a new Command.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

        public ICommand DeleteCommand => new Command(async () =>
    {
        // If the user declines, the method returns without calling the delete service.
        if (!await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Message = $"Sonucu silmek istediğine emin misin?", OkText = T("common_yes"), CancelText = T("common_no") })) return;
        var response = await _batchScanService.DeleteExamResult(Param.ExamResultId);
        // The message is sent and the screen closed only on success; on failure the screen stays
        // open and nothing is sent.
        if (response.IsSuccess)
        {
            MessagingCenter.Send(new BoolMessage(true), "ExamResultDeleted");
            await _navigationService.Close(this);
        }
    });

        public ICommand ShareCommand => new Command(async () =>
    {
        // The text starts with the student, exam and each score formatted as "##.000", so 5.25
        // becomes "5.250" and 0.5 becomes ".500". The per-lesson correct, wrong and blank counts
        // follow.
        string exam_result_text = $"{Param.StudentName} - {UserExamResult.ExamName} - Sınav Sonucu " + (UserExamResult.ScoreTypeResults != null ? string.Join(" - ", UserExamResult.ScoreTypeResults.Select(x => "❖ " + x.ScoreType + " Puanı : " + x.Score.ToString("##.000"))) : "")
                                             + " -- " +
                                             string.Join(" - ", UserExamResult.LessonModels.Select(x => " ◆ " + x.LessonName + " : Doğru : " + x.CorrectAnswerCount + " - Yanlış : " + x.WrongAnswerCount + " - Boş : " + x.NullAnswerCount));
        // Appends one ranking sentence per score type, built from its participant count and order.
        foreach (var scoreResult in UserExamResult.ScoreTypeResults)
        {
            exam_result_text = exam_result_text + $" 🏆 {scoreResult.ScoreType} puan tipinde, {scoreResult.CommonParticipantCount} katılımcı arasında {scoreResult.CommonOrder}. olmuştur. 🏆";
        }
        await Share.RequestAsync(new ShareTextRequest
        {
            Text = exam_result_text,
            Title = $"{Param.StudentName} - {UserExamResult.ExamName} Sınav Sonucu"
        });
    });

        public ICommand ShowSolutionCommand => new Command<UserAnswerModel>(async (UserAnswerModel userAnswer) =>
                    {
                // A solution with an approved video opens the video screen. Otherwise an image
                // solution opens the image screen, and if neither exists only a toast is shown.
                SolutionModel solution = await _bookService.GetQSolution(userAnswer.QuestionId);
                if (solution.IsVideoApproved)
                    await _navigationService.Navigate<VideoSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, solution));
                else if (solution.HasImageSolution)
                    await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, solution));
                else
                    UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
            });

        /// <summary>
        /// Passes GroupedQuestions, as built in Initialize, as the navigation parameter of the
        /// detail screen.
        /// </summary>
        public ICommand ToDetailCommand => new Command(async () =>
        await _navigationService.Navigate<ExamResultDetailViewModel, ObservableCollection<Grouping<PreviewExamResultLessonModel, UserAnswerModel>>>(GroupedQuestions));

        /// <summary>
        /// Starts a new scan for the same exam by passing only Param.ExamId on to classroom
        /// selection.
        /// </summary>
        public ICommand ScanNewCommand => new Command(async () =>
                    await _navigationService.Navigate<BatchScanClassRoomsViewModel, BatchScanClassRoomsParam>(new BatchScanClassRoomsParam { ExamId = Param.ExamId }));

    }
}
