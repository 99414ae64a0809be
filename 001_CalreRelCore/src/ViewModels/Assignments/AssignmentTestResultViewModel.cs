/*
 * Shows one student's result for an assignment test. MvvmCross passes the assignment, test and
 * student ids through Prepare before Initialize, which loads the result from the assignment
 * service. The refresh command repeats that load. A fetch sets IsRefreshing, and the
 * AssignmentResult setter clears it again when a result is stored. Tapping an answer either opens
 * the question image directly or, when a solution exists, offers an action sheet that fetches the
 * solution and opens a video or image page for it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Assignments.Params;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Assignments
{
    public class AssignmentTestResultViewModel : BaseViewModel<AssignmentResultParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAssignmentService _assignmentService;
        private readonly IBookService _bookService;

        public AssignmentTestResultViewModel(IMvxNavigationService navigationService,
            IAssignmentService assignmentService, IBookService bookService)
        {
            _navigationService = navigationService;
            _assignmentService = assignmentService;
            _bookService = bookService;
        }

        /// <summary>
        /// Holds the ids read by every fetch. It stays null until Prepare runs, so
        /// FetchAssignmentResult must not run before then.
        /// </summary>
        private AssignmentResultParam _param;

        public AssignmentResultParam Param
        {
            get => _param;
            set
            {
                if (Equals(_param, value))
                    return;

                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        public override void Prepare(AssignmentResultParam param)
        {
            Param = param;
        }

        /// <summary>
        /// Runs after Prepare, so Param is already set when the first fetch reads its ids.
        /// </summary>
        public override async Task Initialize()
        {
            await FetchAssignmentResult();
        }

        bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        AssignmentResultModel _assignmentResult;

        public AssignmentResultModel AssignmentResult
        {
            get => _assignmentResult;
            set
            {
                if (Equals(_assignmentResult, value))
                    return;

                SetProperty(ref _assignmentResult, value);

                // Ending the refresh here means any fetch path that stores a different model also
                // turns the refresh off. A value equal to the current one returns early and leaves
                // IsRefreshing as it was.
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// A new Command is built on each read of this property, and each execution starts another
        /// fetch.
        /// </summary>
        public ICommand FetchAssignmentTestResultCommand => new Command(async () => { await FetchAssignmentResult(); });

        private async Task FetchAssignmentResult()
        {
            IsRefreshing = true;
            try
            {
                await _assignmentService
                    .GetAssignmentTestResult(Param.AssignmentId, Param.TestId, Param.StudentId)
                    .ContinueWith(res =>
                    {
                        // When the service yields null, an empty model is stored instead, so
                        // bindings always have an object to read.
                        if (res.IsCompleted && res.Result != null)
                        {
                            AssignmentResult = res.Result;
                            return;
                        }

                        AssignmentResult = new AssignmentResultModel();
                    });
            }
            catch (Exception)
            {
                // An exception thrown by the service call itself lands here and also stores an
                // empty model.
                AssignmentResult = new AssignmentResultModel();
            }
        }

        public ICommand ShowSolutionCommand => new Command<StudentHomeWorkResultTestAnswerModel>(async userAnswer =>
        {
            // Answers without a solution skip the sheet and go straight to the question image
            // page.
            if (userAnswer.HasSolution)
                UserDialogs.Instance.ActionSheet(new ActionSheetConfig()
                    .SetTitle("")
                    .Add("Soru Resmini Görüntüle", async () =>
                    {
                        await _navigationService.Navigate<QuestionImageViewModel, int>(userAnswer.QuestionId);
                    })
                    .SetCancel(text: "İptal")
                    .Add("Çözümü Görüntüle", async () =>
                        {
                            // The solution is loaded only when this option is picked. An approved
                            // video takes precedence over an image solution, and a toast saying
                            // the solution is not published appears when neither exists.
                            SolutionModel res = await _bookService.GetQSolution(userAnswer.QuestionId);
                            if (res.IsVideoApproved)
                            {
                                await _navigationService
                                    .Navigate<VideoSolutionViewModel, Tuple<int, SolutionModel>>(
                                        new Tuple<int, SolutionModel>(0, res));
                            }
                            else if (res.HasImageSolution)
                            {
                                await _navigationService
                                    .Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(
                                        new Tuple<int, SolutionModel>(0, res));
                            }
                            else
                            {
                                UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
                            }
                        }
                    ));
            else
                await _navigationService.Navigate<QuestionImageViewModel, int>(userAnswer.QuestionId);

            await Task.CompletedTask;
        });
    }
}
