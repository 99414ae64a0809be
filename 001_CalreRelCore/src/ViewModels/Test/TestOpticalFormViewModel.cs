/*
 * Runs a screen where a test is answered on an optical form. Prepare hands it a TestModel, and its
 * commands start, pause and resume that test's timer around confirmation dialogs. Finishing copies
 * every question's answers into a UserTestResultModel and saves it through the test service. It
 * then broadcasts a completion message, opens the result screen and closes this one. Closing an
 * unsolved test clears its answers, and Prepare must set Test before any command or
 * StartButtonText runs, since they read it without null checks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Enums;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.MobilOptik;
using CalreRel.Core.ViewModels.Test;
using CalreRel.Core.Models;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Test
{
    public class TestOpticalFormViewModel : BaseViewModel<TestModel>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ITestService _testService;
        /// <summary>
        /// Supplies the current user, whose role flags decide IsTeacher.
        /// </summary>
        private readonly AppContext.IWorkContext _workContext;
        private TestModel _test;

        public TestOpticalFormViewModel(
            IMvxNavigationService navigationService,
            ITestService testService,AppContext.IWorkContext workContext) 
        {
            _navigationService = navigationService;
            _testService = testService;
            _workContext = workContext;
        }

        public TestModel Test
        {
            get => _test;
            set
            {
                // Skips notifications when the same model is assigned again; StartButtonText is
                // raised as well because its text is computed from Test.
                if (Equals(_test, value)) return;
                _test = value;
                RaisePropertyChanged(nameof(StartButtonText));
                RaisePropertyChanged(nameof(Test));
            }
        }

        public override void Prepare(TestModel test)
        {
            Test = test;
        }

        /// <summary>
        /// True when the current user has either the teacher or the admin flag.
        /// </summary>
        public bool IsTeacher => _workContext.CurrentUser.IsTeacher || _workContext.CurrentUser.IsAdmin;
        /// <summary>
        /// Checked in order: a solved test always shows the completed text, an unsolved test with a
        /// Timer shows the continue text, and otherwise the start text.
        /// </summary>
        public string StartButtonText =>
            (Test.IsSolved) ? "Test Tamamlandı" : (Test.Timer != null) ? "Devam Et" : "Teste Başla";


        public ICommand FinishTestCommand =>
            new Command(async () =>
            {
                await FinishTest();
            });

        private async Task FinishTest()
        {
            // Goes ahead for any unsolved test, and also for a mobile optik test even when solved;
            // a solved non-mobile test only gets the already-solved alert.
            if (!Test.IsSolved || Test.IsMobilOptik)
            {
                // The timer is paused while the user decides, and the else branch below restarts
                // it if they answer no.
                Test.Timer.ChangeTimerStatus(TimerStatusEnum.Pause);
                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                {
                    Message = T("testopticalformviewmodel_question_areyousurecompletethetest"),
                    OkText = T("common_yes"),
                    CancelText = T("common_no")
                }))
                {
                    // The loading dialog is disposed when the using block ends, so it disappears
                    // whether the save returns or throws.
                    using (UserDialogs.Instance.Loading(T("testopticalformviewmodel_loading_resultsaving"), null, null, true))
                    {
                        try
                        {
                            // Builds one UserAnswer per question with the selected answer, the
                            // correct answer and the points, so the saved result holds full
                            // scoring data.
                            var userAnswer = Test.Questions.Select(c => new UserAnswer
                            {
                                StudentAnswer = c.SelectedAnswer,
                                CorrectAnswer = c.CorrectAnswer,
                                QuestionId = c.QuestionId,
                                QuestionNumber = c.QuestionNumber,
                                Point = c.Point
                            }).ToList();

                            var result = new UserTestResultModel
                            {
                                TestId = Test.Id,
                                TestTitle = Test.Title,
                                QuestionCount = Test.QuestionCount,
                                DurationText = Test?.Timer?.DurationText,
                                CorrectAnswerCount = Test.CorrectAnswerCount,
                                NullAnswerCount = Test.NullAnswerCount,
                                WrongAnswerCount = Test.WrongAnswerCount,
                                ResultDate = DateTime.Now,
                                UserAnswers = userAnswer
                            };

                            // When the service returns null, nothing else happens: no message, no
                            // navigation, and the timer stays paused.
                            var testResult = await _testService.SaveTestResult(result);
                            if (testResult != null)
                            {
                                // The saved result's id is set on the Test before the
                                // "testcompleted" message is sent, so any receiver of that message
                                // sees it.
                                Test.TestResultId = testResult.Id;
                                MessagingCenter.Send(new TestCompletedMessage(Test), "testcompleted");
                                var testResultViewModel = new Tuple<TestModel, UserTestResultModel>(Test, testResult);
                                // The close is chained by ContinueWith, so this view is closed
                                // only after the navigation task has completed.
                                await _navigationService.Navigate<TestResultViewModel,
                                    Tuple<TestModel, UserTestResultModel>>(testResultViewModel)
                                    .ContinueWith(a => _navigationService.Close(this));
                            }
                        }
                        catch (Exception)
                        {
                            // On any exception during building, saving or navigating, the timer
                            // restarts and a generic alert appears, and the user can try to finish
                            // again.
                            Test.Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                            await UserDialogs.Instance.AlertAsync(T("common_alert"), null, "Tamam");
                        }

                    }
                }
                else
                {
                    Test.Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(T("testopticalformviewmodel_alert_testalreadysolved"), null,
                    "Tamam");
            }
        }

        public ICommand CloseCommand =>
            new Command(async () =>
            {
                if (!Test.IsSolved)
                {
                    // Remembers whether the timer was running, so that answering no restarts it
                    // only when it was active before the dialog.
                    var currentExamStatus = Test.Timer.TimerIsActive;
                    if (currentExamStatus)
                        Test.Timer.ChangeTimerStatus(TimerStatusEnum.Pause);

                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = T("testopticalformviewmodel_question_areyousureleavethetest"),
                        Message = T("testopticalformviewmodel_alert_youranswerswillbedeleted"),
                        OkText = T("common_yes"),
                        CancelText = T("common_no")
                    }))
                    {
                        // Answers are cleared first and the view closes in the continuation, so
                        // confirming discards the student's work.
                        await Test.ClearAllAnswers().ContinueWith(next =>
                        {
                            return _navigationService.Close(this);
                        });
                    }
                    else if (currentExamStatus)
                        Test.Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                }
                else
                {
                    // A solved test closes with no prompt because there are no pending answers to
                    // lose.
                    await _navigationService.Close(this);
                }
            });

        public ICommand StartExamCommand
        {
            get
            {
                return new Command(async () =>
                {
                    
                    if (!Test.IsSolved)
                    {
                        // For an unsolved test this command only starts the timer; for a solved
                        // one it closes the screen.
                        Test.Timer.ChangeTimerStatus(TimerStatusEnum.Start);

                    }
                    else
                    {
                        await _navigationService.Close(this);
                    }
                });
            }
        }

        public ICommand OpenMobilOptikCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Opens the mobile optik screen with an empty object as its parameter; the
                    // OmrResult it returns is not used, and this view closes once that navigation
                    // completes.
                    await _navigationService.Navigate<MobilOptikViewModel, object, OmrResult>(new object()).ContinueWith(res => _navigationService.Close(this));

                });
            }
        }

        public ICommand ShowResultPreview
        {
            get
            {
                return new Command(async () =>
                {
                    // Shows the Test's current correct, wrong, blank and total counts without
                    // saving anything or touching the timer.
                    await UserDialogs.Instance.AlertAsync(
                        $"Doğru sayısı  : {Test.CorrectAnswerCount}\n " +
                        $"Yanlış Sayısı : {Test.WrongAnswerCount} \n " +
                        $"Boş Sayısı    : {Test.NullAnswerCount}\n" +
                        $"Toplam Soru   : {Test.QuestionCount}\n ", null, "Tamam");
                });
            }
        }
    }
}
