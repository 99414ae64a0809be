/*
 * Runs the screen on which a user solves a test, and optionally records the result as an
 * assignment. Prepare stores the test id and optional assignment id, then Initialize loads the
 * test model, builds its question options and shows the first question. Prev, Next and the
 * select-question page move between questions by QuestionNumber, and the first two wrap around at
 * the ends. Finishing pauses the timer, asks for confirmation, then saves either an assignment
 * result or a plain test result and closes the page or moves on. IsBlocked and StartButtonText are
 * computed from Test and Timer, so they refresh only when a setter or TimerStatusChange raises
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Controls;
using CalreRel.Core.Enums;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.MobilOptik;
using CalreRel.Core.Models;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Test
{
    public class TestSolveViewModel : BaseViewModel<Tuple<int, int?>>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ITestService _testService;
        private readonly IWorkContext _workContext;
        private readonly IAssignmentService _assignmentService;

        private int _testId;
        private int? _assignmentId;
        private TestSolveModel _test;
        private UserAnswers _userAnswers;
        private QuestionModel _currentQuestion;
        private ImageSource _questionImageSource;
        private bool _questionHasNoImage;
        /// <summary>
        /// Assigned only through the Timer property, but FinishExam reads and pauses this field
        /// directly.
        /// </summary>
        private TimerControl _timer;

        public TestSolveViewModel(IMvxNavigationService navigationService,
            ITestService testService, IWorkContext workContext, IAssignmentService assignmentService)
        {
            _navigationService = navigationService;
            _testService = testService;
            _workContext = workContext;
            _assignmentService = assignmentService;
        }



        /// <summary>
        /// Item1 is the test id; a non-null Item2 sends the finished answers to the assignment
        /// service instead of the test service. Both values are stored before Initialize reads
        /// TestId.
        /// </summary>
        public override void Prepare(Tuple<int, int?> param)
        {
            TestId = param.Item1;
            AssginmentId = param.Item2;
        }

        public int TestId
        {
            get { return _testId; }
            set
            {
                // The equality guard skips the change notification when the same id is set again.
                if (_testId == value)
                    return;

                _testId = value;
                RaisePropertyChanged(() => TestId);
            }
        }

        public int? AssginmentId
        {
            get { return _assignmentId; }
            set
            {
                if (_assignmentId == value)
                    return;

                _assignmentId = value;
                RaisePropertyChanged(() => AssginmentId);
            }
        }

        public TestSolveModel Test
        {
            get { return _test; }
            set
            {
                // Besides Test itself, the properties computed from it are raised here.
                // PrevCommand and NextCommand are raised too, because each read of them builds a
                // new Command over the current Test.
                if (Equals(_test, value))
                    return;


                SetProperty(ref _test, value);
                RaisePropertyChanged(() => IsBlocked);
                RaisePropertyChanged(() => StartButtonText);
                RaisePropertyChanged(()=>PrevCommand);
                RaisePropertyChanged(()=>NextCommand);
            }
        }

        public UserAnswers UserAnswers
        {
            get { return _userAnswers; }
            set
            {
                if (Equals(_userAnswers, value))
                    return;


                SetProperty(ref _userAnswers, value);
            }
        }

        public QuestionModel CurrentQuestion
        {
            get { return _currentQuestion; }
            set
            {
                if (Equals(_currentQuestion, value))
                    return;

                // The navigation commands are raised so that bindings pick up commands built
                // against the new current question.
                SetProperty(ref _currentQuestion, value);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
            }
        }

        /// <summary>
        /// Receives null when the test has no questions, because callers pass the result of
        /// FirstOrDefault or of the select page.
        /// </summary>
        private void LoadQuestion(QuestionModel question)
        {
            CurrentQuestion = question;
        }

        public ImageSource QuestionImageSource
        {
            get { return _questionImageSource; }
            set
            {
                if (Equals(_questionImageSource, value))
                    return;


                SetProperty(ref _questionImageSource, value);
            }
        }

        public bool QuestionHasNoImage
        {
            get { return _questionHasNoImage; }
            set
            {
                if (_questionHasNoImage == value)
                    return;


                SetProperty(ref _questionHasNoImage, value);
            }
        }

        public TimerControl Timer
        {
            get { return _timer; }
            set
            {
                if (Equals(_timer, value))
                    return;


                // The field is assigned and notified by hand, so IsBlocked and StartButtonText are
                // refreshed along with Timer.
                _timer = value;
                RaisePropertyChanged(()=>IsBlocked);
                RaisePropertyChanged(()=>StartButtonText);
                RaisePropertyChanged(()=>Timer);
            }
        }

        /// <summary>
        /// TimerControl state is read by IsBlocked and StartButtonText, but nothing in this class
        /// watches it. Whoever changes the timer's status has to call this method so that both
        /// properties are re-read.
        /// </summary>
        public void TimerStatusChange()
        {
            RaisePropertyChanged(() => IsBlocked);
            RaisePropertyChanged(() => StartButtonText);
        }


        public bool IsBlocked
        {
            get
            {
                // The && binds tighter than ||, so the screen is blocked when Test is null, or
                // when a non-admin opens a test that already has a result, or when the timer is
                // missing or not active. For example, an admin with a completed test and an active
                // timer is not blocked.
                return Test == null ||
                       !_workContext.CurrentUser.IsAdmin &&
                       Test.TestResultId.HasValue ||
                       Timer == null ||
                       !Timer.TimerIsActive;
            }
        }

        public string StartButtonText {
            get
            {
                // The order of checks matters: a completed test shows its completed label even
                // while the timer is running. With no timer yet, the text falls back to the same
                // label as a timer that has not started.
                if (Test == null)
                    return "Yükleniyor";

                if (Test.TestResultId.HasValue)
                    return "Tamamlandı";

                if (Timer != null)
                    return Timer.TimerStatus == TimerStatusEnum.NotStart ? "Başla" : "Devam Et";

                return "Başla";
            }
        }
        /// <summary>
        /// Options are created on the loaded model before the first question is shown. The two
        /// computed properties are raised again once loading has finished.
        /// </summary>
        public override async Task Initialize()
        {
            Test = await _testService.GetTestSolveModel(TestId);

            Test.CreateQuestionOptions(false);

            LoadQuestion(Test.Questions.FirstOrDefault());


            await RaisePropertyChanged(() => IsBlocked);
            await RaisePropertyChanged(() => StartButtonText);
        }

        /// <summary>
        /// Each read of this property returns a new Command wrapping FinishExam.
        /// </summary>
        public ICommand FinishTestCommand => new Command(async () =>
        {
            await FinishExam();
        });

        private async Task FinishExam()
        {
            // Finishing goes ahead when the test has no result yet, or when it has one and the
            // user is an admin. Every other case ends in the already-completed alert at the
            // bottom.
            if (this.Test.TestResultId.HasValue && _workContext.CurrentUser.IsAdmin ||
                !this.Test.TestResultId.HasValue)
            {
                // The timer stays paused while the confirmation is open, and resumes below if the
                // user declines.
                _timer.ChangeTimerStatus(TimerStatusEnum.Pause);
                if (await UserDialogs.Instance.ConfirmAsync(
                    new ConfirmConfig() 
                    {
                        Message = "Testi tamamlamak istediğinize emin misiniz?",
                        OkText = T("common_yes"),
                        CancelText = T("common_no")
                    }))
                {
                    // The loading overlay is disposed when the using block exits, including
                    // through the return statements and the catch.
                    using (UserDialogs.Instance.Loading("Test sonucunuz kaydediliyor"))
                    {
                        try
                        {
                            if (AssginmentId.HasValue)
                            {
                                // Each question becomes one answer record holding the selected
                                // answer, the correct answer, id, number and points.
                                var assUserAnswers = Test.Questions.Select(c => new UserAnswers
                                {
                                    UserAnswer = c.SelectedAnswer,
                                    CorrectAnswer = c.CorrectAnswer,
                                    QuestionId = c.QuestionId,
                                    QuestionNumber = c.QuestionNumber,
                                    Point = c.Point
                                }).ToList();

                                // A zero StudentId or AssignmentId on the model falls back to the
                                // current user's id or the prepared assignment id. Duration is
                                // truncated to whole seconds, so 95.7 seconds is stored as 95.
                                var ass = new AssignmentSolveModel()
                                {
                                    TestId = TestId,
                                    StudentId = Test.StudentId == 0 ? _workContext.CurrentUser.Id : Test.StudentId,
                                    AssignmentId = Test.AssignmentId == 0 ? AssginmentId.Value : Test.AssignmentId,
                                    Duration = (int)_timer.Duration.TotalSeconds,
                                    UserAnswers = assUserAnswers
                                };

                                var isSaved = await _assignmentService.SaveAssignmentResult(ass);


                                // On success, listeners get true and the page closes. A non-null
                                // failure sends false and shows an alert. A null result shows
                                // nothing, and the page stays open.
                                if (isSaved != null && isSaved.IsSuccess)
                                {
                                    MessagingCenter.Send(new BoolMessage(true), "AssignmentSolved");
                                    await _navigationService.Close(this);
                                }
                                else if (isSaved != null)
                                {
                                    MessagingCenter.Send(new BoolMessage(false), "AssignmentSolved");

                                    await UserDialogs.Instance.AlertAsync("Sonuç kaydedilemedi", null, "Tamam");
                                }



                                // Returning here keeps an assignment from also being saved as a
                                // plain test result.
                                return;
                            }

                            // For a plain test, the counts come from the Test model and the
                            // duration text is read with a null-conditional.
                            var userAnswers = Test.Questions.Select(c => new UserAnswer
                            {
                                StudentAnswer = c.SelectedAnswer,
                                CorrectAnswer = c.CorrectAnswer,
                                QuestionId = c.QuestionId,
                                QuestionNumber = c.QuestionNumber,
                                Point = c.Point
                            }).ToList();

                            var model = new UserTestResultModel()
                            {
                                TestId = TestId,
                                TestTitle = Test.Name,
                                QuestionCount = Test.Questions.Count,
                                DurationText = _timer?.DurationText,
                                CorrectAnswerCount = Test.CorrectAnswerCount,
                                NullAnswerCount = Test.NullAnswerCount,
                                WrongAnswerCount = Test.WrongAnswerCount,
                                ResultDate = DateTime.Now,
                                UserAnswers = userAnswers
                            };

                            var testResult = await _testService.SaveTestResult(model);
                            // A null result skips both the completion message and the navigation,
                            // and no alert is shown.
                            if (testResult != null)
                            {
                                // The saved result's id is carried in TestResultId, so receivers
                                // of the message can treat the test as completed.
                                var test = new TestModel()
                                {
                                    Id = TestId,
                                    Title = Test.Name,
                                    TestResultId = testResult.Id
                                };
                                MessagingCenter.Send(new TestCompletedMessage(test), "testcompleted");

                                var bundle = new Tuple<TestModel, UserTestResultModel>(test, testResult);
                                // Moves on to the result page with the test and the saved result;
                                // this page is not closed here.
                                await _navigationService.Navigate<TestResultViewModel,
                                    Tuple<TestModel, UserTestResultModel>>(bundle);
                            }
                        }
                        catch (Exception)
                        {
                            // The timer is resumed so that the user can try again.
                            _timer.ChangeTimerStatus(TimerStatusEnum.Start);
                            await UserDialogs.Instance.AlertAsync("Sonuç kaydedilemedi", null, "Tamam");
                        }
                    }

                    // After a confirmed finish the timer stays paused, including after a failed
                    // save, unless an exception above resumed it.
                    return;
                }

                // If the user declines, the timer is resumed whatever its state was before the
                // dialog.
                _timer.ChangeTimerStatus(TimerStatusEnum.Start);

                return;
            }

            await UserDialogs.Instance.AlertAsync("Test daha önceden tamamlanmış!", null, "Tamam");
        }

        public ICommand CloseCommand => new Command(async () =>
        {
            // The running state is remembered so the timer is resumed after a declined exit only
            // if it was running before.
            var currentStatus = Timer.TimerIsActive;

            if (currentStatus) Timer.ChangeTimerStatus(TimerStatusEnum.Pause);

            if (await UserDialogs.Instance.ConfirmAsync(
                new ConfirmConfig() 
                {
                    Title = "Testten çıkmak istediğinize emin misiniz?",
                    Message = "Eğer testten çıkarsanız işaretlediğiniz cevaplar silinecektir.",
                    OkText = T("common_yes"),
                    CancelText = T("common_no")
                }))
            {
                await _navigationService.Close(this);
            }
            else if (currentStatus)
            {
                Timer.ChangeTimerStatus(TimerStatusEnum.Start);
            }
        });

        public ICommand StartTestCommand => new Command(async () =>
        {
            // Starts or resumes the timer; the async lambda awaits nothing.
            Timer.ChangeTimerStatus(TimerStatusEnum.Start);
        });

        public ICommand OpenMobilOptikCommand => new Command(async () =>
        {
            // Awaits the optical-reader page; after that navigation task completes, this page is
            // closed whatever it returned.
            await _navigationService.Navigate<MobilOptikViewModel, object, OmrResult>(new object())
                .ContinueWith(res => _navigationService.Close(this));
        });


        public ICommand PrevCommand => new Command(() =>
        {
            // Takes the highest-numbered question below the current one. When there is none, it
            // wraps to the last item in list order; for example, from question 1 of 1–5 it goes to
            // 5 if the list is stored ascending.
            var prevQuestion = Test.Questions.OrderByDescending(c => c.QuestionNumber).FirstOrDefault(c => c.QuestionNumber < this.CurrentQuestion.QuestionNumber);

            LoadQuestion(prevQuestion ?? Test.Questions.LastOrDefault());
        });

        public ICommand NextCommand => new Command(() =>
        {
            // Takes the first question in list order whose number exceeds the current one, so this
            // is the next number only when the list is sorted ascending. From the last question it
            // wraps to the first item.
            var nextQuestion = Test.Questions.FirstOrDefault(c => c.QuestionNumber > this.CurrentQuestion.QuestionNumber);

            LoadQuestion(nextQuestion ?? Test.Questions.FirstOrDefault());
        });

        public ICommand ToSelectQuestionCommand => new Command(async () =>
        {
            // The select page gets a copy of the question list, the current question and the test
            // name, and returns the chosen question.
            var data = new Tuple<ObservableCollection<QuestionModel>, QuestionModel, string>(new ObservableCollection<QuestionModel>(Test.Questions), CurrentQuestion,
                Test.Name);

            var res = await _navigationService
                .Navigate<TestSelectQuestionViewModel, Tuple<ObservableCollection<QuestionModel>, QuestionModel, string>,
                    QuestionModel>(data);

            // A null result, such as leaving the page without choosing, keeps the current
            // question.
            if (res != null)
            {
                LoadQuestion(res);
            }
        });
    }
}
