/*
 * Shows one test passed in through Prepare, labels its start button from its solved and timer
 * state, and submits its answers. FinishTest turns each question into an answer record, wraps the
 * list with the test, student and assignment ids, and sends it to the assignment service. A
 * successful save broadcasts true on the "AssignmentSolved" channel and closes the view; an
 * unsuccessful status or an exception broadcasts false and shows an alert. OpenMobilOptikCommand
 * opens the optical form view for the same assignment and student, then closes this view.
 */
using Acr.UserDialogs;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Assignments.Params;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.MobilOptik;
using MvvmCross.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Test
{
    public class AssignmentTestResultViewModel : BaseViewModel<TestModel>
    {
        private IAssignmentService _assignmentService;


        private TestModel _test;

        public AssignmentTestResultViewModel(IMvxNavigationService navigationService,
            IAssignmentService assignmentService)
        {
            _navigationService = navigationService;
            _assignmentService = assignmentService;
        }

        public TestModel Test
        {
            get => _test;
            set
            {
                if (Equals(_test, value))
                    return;

                _test = value;

                // StartButtonText is computed from Test, so it is announced here as well; without
                // this a bound label would keep showing the previous test's state.
                RaisePropertyChanged(() => StartButtonText);
                RaisePropertyChanged(() => Test);
            }
        }

        public override void Prepare(TestModel test)
        {
            Test = test;
        }

        public string StartButtonText
        {
            get
            {
                // Test must be set before this is read, since it is dereferenced directly. An
                // unsolved test with a Timer gets "Devam Et", an unsolved test without one gets
                // "Teste Başla", and a solved test gets "Test Tamamlandı".
                if (!Test.IsSolved)
                {
                    if (Test.Timer != null)
                        return "Devam Et";

                    return "Teste Başla";
                }

                return "Test Tamamlandı";
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public ICommand FinishTestCommand => new Command(async () => await FinishTest());

        private async Task FinishTest()
        {
            using (UserDialogs.Instance.Loading(T("testopticalformviewmodel_loading_resultsaving")))
            {
                try
                {
                    // One answer record per question, in Test.Questions order, carrying both the
                    // selected and the correct answer.
                    var answers = Test.Questions.Select(c => new UserAnswers
                    {
                        UserAnswer = c.SelectedAnswer,
                        CorrectAnswer = c.CorrectAnswer,
                        QuestionId = c.QuestionId,
                        QuestionNumber = c.QuestionNumber
                    }).ToList();

                    var result = new AssignmentSolveModel
                    {
                        TestId = Test.Id,
                        StudentId = Test.StudentId,
                        AssignmentId = Test.AssignmentId,
                        Duration = 0,
                        UserAnswers = answers
                    };

                    var status = await _assignmentService.SaveAssignmentResult(result);
                    // A null status sends no message and shows no alert, so the view stays open.
                    if (status != null)
                    {
                        if (status.IsSuccess)
                        {
                            // Only this path sends true; every other outcome below sends false.
                            MessagingCenter.Send(new Messenger.BoolMessage(true), "AssignmentSolved");
                            await _navigationService.Close(this);
                        }
                        else
                        {
                            MessagingCenter.Send(new Messenger.BoolMessage(false), "AssignmentSolved");
                            await UserDialogs.Instance.AlertAsync("Sonuç kaydedilemedi", null, "Tamam");
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception from building or saving the result lands here and gets the
                    // same message and alert as an unsuccessful status.
                    MessagingCenter.Send(new Messenger.BoolMessage(false), "AssignmentSolved");
                    await UserDialogs.Instance.AlertAsync("Sonuç kaydedilemedi", null, "Tamam");
                }
            }
        }

        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

        /// <summary>
        /// The continuation calls Close once the optical form navigation task completes, whatever
        /// its result, and that Close task is not awaited.
        /// </summary>
        public ICommand OpenMobilOptikCommand => new Command(async () =>
            await _navigationService.Navigate<AssignmentOptikViewModel, AssignmentOptikParam>(new AssignmentOptikParam
            { 
                AssignmentId = Test.AssignmentId,
                StudentId = Test.StudentId
            })
            .ContinueWith(res => _navigationService.Close(this)));
    }
}
