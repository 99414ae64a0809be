/*
 * Runs the screen where a user works through one online exam. Prepare receives the exam model and
 * Initialize numbers every section's questions and builds the section-grouped list, so Prepare
 * must run first. The Prev, Next and question-selection commands then move CurrentQuestion across
 * sections. FinishTestCommand gathers every answer and submits it through the exam service, then
 * opens a result or preview screen. Exam, CurrentQuestion and Timer are the shared state; Timer is
 * never created in this class, so it must be assigned through its setter before the timer-driven
 * commands run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Controls;
using CalreRel.Core.Enums;
using static CalreRel.Core.Logs;
using CalreRel.Core.Models.ExamReport.Params;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.ExamReports;
using CalreRel.Core.ViewModels.MobilOptik;
using CalreRel.Core.Models;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmHelpers;
using Xamarin.Forms;


namespace CalreRel.Core.ViewModels.OnlineExam
{
    public partial class ExamSolveViewModel : BaseViewModel<Models.OnlineExam.OnlineExamModel>
    {
        /// <summary>
        /// The displayed question; every navigation path writes it through LoadQuestion, and each
        /// change re-raises the Prev/Next command properties.
        /// </summary>
        private ExamQuestion _currentQuestion;
        private OnlineExamModel _exam;
        private IExamService _examService;
        /// <summary>
        /// One group per exam section, built in Initialize and handed unchanged to the
        /// question-selection screen.
        /// </summary>
        private ObservableCollection<Grouping<ExamSection,ExamQuestion>> _groupedQuestions;
        private INotificationService _notificationService;
        private bool _questionHasNoImage;
        private ImageSource _questionImageSource;
        /// <summary>
        /// Assigned only through the Timer property; FinishExam, CloseCommand and StartExamCommand
        /// call it directly, so it must be set before those commands fire.
        /// </summary>
        private TimerControl _timer;
        private UserAnswers _userAnswers;


        public ExamSolveViewModel(IMvxNavigationService navigationService,
                                  IExamService examService,
                                  IWorkContext workContext,
                                  INotificationService notificationService)
        {
            _navigationService = navigationService;
            _examService = examService;
            _workContext = workContext;
            _notificationService = notificationService;
        }

        //Model
        public OnlineExamModel Exam
        {
            get => _exam;
            set
            {
                // The early return limits the extra notifications below to real changes of the
                // exam.
                if (Equals(_exam, value))
                    return;

                SetProperty(ref _exam, value);

                // StartButtonText and IsBlocked are computed from Exam, so they are re-raised
                // here; PrevCommand and NextCommand build a new Command on every read, so raising
                // them hands the view fresh instances.
                RaisePropertyChanged(() => StartButtonText);
                RaisePropertyChanged(() => IsBlocked);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
            }
        }

        //Model
        public UserAnswers UserAnswers
        {
            get => _userAnswers;
            set
            {
                if (Equals(_userAnswers, value))
                    return;

                SetProperty(ref _userAnswers, value);
            }
        }

        //Model
        public ExamQuestion CurrentQuestion
        {
            get { return _currentQuestion; }
            set
            {
                // Same pattern as Exam: navigation command bindings are refreshed whenever the
                // current question actually changes.
                if (Equals(_currentQuestion, value)) return;
                SetProperty(ref _currentQuestion, value);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
            }
        }

        /// <summary>
        /// Only assigns CurrentQuestion and has no await, so it finishes synchronously; it is the
        /// single funnel every navigation step goes through.
        /// </summary>
        private async void LoadQuestion(ExamQuestion question)
        {
            CurrentQuestion = question;
        }

        //Model
        public ImageSource QuestionImageSource
        {
            get => _questionImageSource;
            set
            {
                if (Equals(_questionImageSource, value))
                    return;

                SetProperty(ref _questionImageSource, value);
            }
        }

        //Model
        public ObservableCollection<Grouping<ExamSection, ExamQuestion>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(_groupedQuestions, value)) return;

                SetProperty(ref _groupedQuestions, value);
            }
        }

        //Model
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

        //Model
        public TimerControl Timer
        {
            get { return _timer; }
            set
            {
                if (Equals(_timer, value))
                    return;
                // Assigns the field directly instead of using SetProperty, then raises the two
                // timer-dependent properties followed by Timer itself.
                _timer = value;
                RaisePropertyChanged(() => StartButtonText);
                RaisePropertyChanged(() => IsBlocked);
                RaisePropertyChanged(() => Timer);
            }
        }

        /// <summary>
        /// Public hook to re-evaluate IsBlocked and StartButtonText after the timer's status
        /// changes, since nothing else in this class raises them on a status change.
        /// </summary>
        public void TimerStatusChange()
        {
            RaisePropertyChanged(() => IsBlocked);
            RaisePropertyChanged(() => StartButtonText);
        }

        public string StartButtonText
        {
            get
            {
                // Completion takes precedence over timer state; with a timer, Start status selects
                // the start label and any other status selects the continue label; with no timer
                // the start label is used.
                if (Exam.CompletedByUser)
                    return "Sınav Tamamlandı";
                else if (Timer is object)
                    return Timer.TimerStatus == TimerStatusEnum.Start ? "Sınava Başla" : "Devam Et";
                else
                    return "Sınava Başla";
            }
        }

        //Model
        public bool IsBlocked 
        { 
            get 
            {
                // Non-admins who already have an ExamResultGuid are always blocked. Otherwise the
                // result is (IsTimeLimited && TimeIsUp) || !TimerIsActive because && binds
                // tighter; e.g. timer active, time-limited, time not up gives false, while an
                // inactive timer blocks regardless. A missing timer also blocks.
                if (_workContext.CurrentUser.IsAdmin || !Exam.ExamResultGuid.HasValue)
                {
                    if (Timer is object)
                        return Exam.IsTimeLimited && Timer.TimeIsUp || !Timer.TimerIsActive;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            } 
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so Exam is set here through its setter, which
        /// also raises the dependent properties.
        /// </summary>
        public override void Prepare(Models.OnlineExam.OnlineExamModel tryingExamModel)
        {
            Exam = tryingExamModel;

        }

        public async override Task Initialize()
        {
            // Every question gets a fresh OptionGroup sized by OptionCount and a 1-based position
            // within its section's list, e.g. the third question gets 3; Prev and Next navigate by
            // comparing these numbers.
            foreach (var section in Exam.Sections)
            {
                foreach (var question in section.Questions)
                {
                    question.OptionGroup = new OptionGroup(question.OptionCount);
                    question.SectionQuestionNumber = section.Questions.IndexOf(question) + 1;
                }  
            }

            // Starts on the exam's first question before the grouped list exists.
            LoadQuestion(Exam.FirstExamQuestion);

            // Grouping each section by itself yields one group per distinct section, in Sections
            // order, whose items are that section's full Questions list.
            var grouped = from exam in Exam.Sections
                          group exam by exam into sectionGroup
                          select new Grouping<ExamSection, ExamQuestion>(sectionGroup.Key, sectionGroup.Key.Questions);

            GroupedQuestions = new ObservableCollection<Grouping<ExamSection, ExamQuestion>>(grouped);
            // All work above is synchronous; this await only satisfies the async signature.
            await Task.CompletedTask;
        }

        public ICommand FinishTestCommand => new Command(async () => await FinishExam());

        private async Task FinishExam()
        {
            // Submission proceeds when the exam is solvable or the user is an admin; otherwise
            // only an alert is shown.
            if (Exam.CanSolvable || _workContext.CurrentUser.IsAdmin)
            {
                // The countdown is paused while the confirmation is open; it is resumed on decline
                // or after a thrown exception, while an unsuccessful service result only shows its
                // description.
                Timer.ChangeTimerStatus(TimerStatusEnum.Pause);

                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Message = "Sınavı tamamlamak istediğinize emin misiniz?", OkText = T("common_yes"), CancelText = T("common_no") }))
                {
                    using (var loading = UserDialogs.Instance.Loading("Sınavınız kaydediliyor"))
                    {
                        try
                        {
                            // Flattens answers in section order, then list order; QuestionNumber
                            // is per section, so numbers repeat across sections and LessonId
                            // travels with each answer.
                            var userAnswers = new List<UserAnswers>();
                            foreach (ExamSection section in Exam.Sections)
                            {
                                userAnswers.AddRange(section.Questions.Select(c => new UserAnswers
                                {
                                    QuestionId = c.Id,
                                    QuestionNumber = c.SectionQuestionNumber,
                                    UserAnswer = c.UserAnswer,
                                    LessonId = c.SectionLessonId
                                }));
                            }

                            // The int cast drops fractional seconds, e.g. 90.7 remaining seconds
                            // is sent as 90.
                            FinishExamModel finishExam = new FinishExamModel
                            {
                                ExamId = Exam.Id,
                                RemainSeconds = (int)Timer.RemainingDuration.TotalSeconds,
                                UserAnswers = userAnswers,
                                BookLetType = (int?)Exam.BookLetType
                            };

                            var result = await _examService.FinishExam(finishExam);

                            if (result.IsSuccess)
                            {
                                using (UserDialogs.Instance.Loading(result.Description))
                                {
                                    // A reminder is scheduled one hour after the end date only for
                                    // specially dated exams whose end is still ahead; e.g. end
                                    // 18:00, now 15:00 schedules it for 19:00.
                                    if (Exam.IsHaveSpecialDate && Exam.ExamEndDate.HasValue && Exam.ExamEndDate > DateTime.Now)
                                    {
                                        await _notificationService.SendNotification(Exam.Name + " tamamlandı. Hemen giriş yap, sınav analizini ve sıralamanı gör.", null, Exam.ExamEndDate.Value.AddHours(1));
                                    }

                                    // Marks the exam completed locally, then broadcasts
                                    // "ExamCompletedByUser" with "ExamMessaging" as the string
                                    // sender for any MessagingCenter subscribers.
                                    Exam.CompletedByUser = true;
                                    MessagingCenter.Send<string>("ExamMessaging", "ExamCompletedByUser");
                                    using (UserDialogs.Instance.Loading("Sonucunuza yönlendiriliyorsunuz"))
                                    {
                                        // Destination choice: an integer RedirectUrl (e.g. "42"
                                        // gives ResultId 42) opens the report screen; otherwise
                                        // ExtraData parsed as a Guid opens the exam result;
                                        // otherwise the exam preview opens with the exam guid and
                                        // booklet type. Each branch closes this screen before
                                        // navigating.
                                        if (!string.IsNullOrEmpty(result.RedirectUrl) && int.TryParse(result.RedirectUrl, out int resultId))
                                        {
                                            await _navigationService.Close(this);
                                            await _navigationService.Navigate<ReportResultViewModel, ReportResultParam>(new ReportResultParam { ResultId = resultId, ExamId = Exam.Id, IsExternal = false });
                                        }
                                        else if (Guid.TryParse((string)result.ExtraData, out Guid resultGuid))
                                        {
                                            await _navigationService.Close(this);
                                            await _navigationService.Navigate<ExamResultViewModel, Guid>(resultGuid);
                                        }
                                        else
                                        {
                                            await _navigationService.Close(this);
                                            await _navigationService.Navigate<ExamPreviewViewModel, Tuple<Guid, int?>>(new Tuple<Guid, int?>(Exam.Guid, (int?)Exam.BookLetType));
                                        }
                                    }
                                }

                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A thrown exception is logged, the user is told to retry, and the
                            // timer restarts so the exam can continue.
                            ex.Log();
                            await UserDialogs.Instance.AlertAsync("Sınavınız kaydedilemedi. Lütfen tekrar deneyin.", null, "Tamam");
                            Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                        }
                    }

                }
                else
                {
                    Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Sınav daha önceden tamamlanmış!", null, "Tamam");
            }
        }

        public ICommand CloseCommand => new Command(async () =>
        {
            // Remembers whether the timer was running so declining resumes only a timer that was
            // active before the dialog.
            bool currentExamStatus = Timer.TimerIsActive;

            if (currentExamStatus)
            {
                Timer.ChangeTimerStatus(TimerStatusEnum.Pause);
            }

            var confirmResult = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Title = "Sınavdan çıkmak istediğinize emin misiniz?", Message = "Eğer sınavdan çıkarsanız işaretlediğiniz cevaplar silinecektir.", OkText = T("common_yes"), CancelText = T("common_no") });

            if (confirmResult)
            {
                // Confirming closes the screen without submitting any answers.
                await _navigationService.Close(this);
            }
            else
            {
                if (currentExamStatus)
                {
                    Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                }
            }
        });

        public ICommand StartExamCommand => new Command(async () =>
        {
            // Only changes the timer status; IsBlocked and StartButtonText re-evaluate when
            // TimerStatusChange is called or Timer is reassigned.
            Timer.ChangeTimerStatus(TimerStatusEnum.Start);
        });

        public ICommand OpenMobilOptikCommand => new Command(async () =>
        {
            // Waits for the optical-form screen to return its OmrResult, then closes this screen
            // in a continuation; the returned result is not used.
            await _navigationService.Navigate<MobilOptikViewModel, object, OmrResult>(new object()).ContinueWith(res => _navigationService.Close(this));
        });

        public ICommand PrevCommand => new Command(() =>
        {
            // The current section is found by SectionId; if none matches, the view resets to the
            // first question.
            var curentExamSection = Exam.Sections.FirstOrDefault(c => c.Id == CurrentQuestion.SectionId);

            if (curentExamSection is object)
            {
                // Takes the highest number below the current one, e.g. from 3 in a section
                // numbered 1..5 it picks 2.
                var prevQuestion = curentExamSection.Questions.OrderByDescending(c => c.SectionQuestionNumber).FirstOrDefault(c => c.SectionQuestionNumber < CurrentQuestion.SectionQuestionNumber);
                if(prevQuestion is object)
                {
                    LoadQuestion(prevQuestion);
                }
                else
                {
                    // At a section's first question it moves to the previous section's last
                    // question, or to the first question when that section is empty.
                    int indexOfSection = Exam.Sections.IndexOf(curentExamSection); 
                    if (indexOfSection != 0)
                    {
                        var getPrevExamSection = Exam.Sections[indexOfSection - 1];
                        if(getPrevExamSection is object)
                        {
                            prevQuestion = getPrevExamSection.Questions.OrderByDescending(c => c.SectionQuestionNumber).FirstOrDefault();
                            if(prevQuestion is object)
                            {
                                LoadQuestion(prevQuestion);
                            }
                            else
                            {
                                LoadQuestion(Exam.FirstExamQuestion);
                            }
                        }
                    }
                    else
                    {
                        // At the first section's first question it wraps to the last question of
                        // the final section.
                        var getLastExamSection  = Exam.Sections.LastOrDefault();
                        if (getLastExamSection is object)
                            LoadQuestion(getLastExamSection?.Questions.OrderByDescending(c => c.SectionQuestionNumber).FirstOrDefault());
                    }
                }                
            }
            else
            {
                LoadQuestion(Exam.FirstExamQuestion);
            }
        });

        public ICommand NextCommand => new Command(() =>
        {
            var curentExamSection = Exam.Sections.FirstOrDefault(c => c.Id == CurrentQuestion.SectionId);

            if (curentExamSection is object)
            {
                // Because numbers match list positions from Initialize, the first question with a
                // larger number in list order is the immediate successor, e.g. 2 moves to 3.
                var nextQuestion = curentExamSection.Questions.FirstOrDefault(c => c.SectionQuestionNumber > CurrentQuestion.SectionQuestionNumber);
                if (nextQuestion is object)
                {
                    LoadQuestion(nextQuestion);
                }
                else
                {
                    int indexOfSection = Exam.Sections.IndexOf(curentExamSection);

                    // At a section's last question it moves to the next section's first question,
                    // or to the first question when that section is empty.
                    if (indexOfSection < Exam.Sections.Count - 1)
                    {
                        var getNextExamSection = Exam.Sections[indexOfSection+1];
                        if (getNextExamSection is object)
                        {
                            nextQuestion = getNextExamSection.Questions.FirstOrDefault();
                            if (nextQuestion is object)
                            {
                                LoadQuestion(nextQuestion);
                            }
                            else
                            {
                                LoadQuestion(Exam.FirstExamQuestion);
                            }
                        }
                    }
                    else
                    {
                        // Past the final section's last question, navigation wraps to the first
                        // question.
                        LoadQuestion(Exam.FirstExamQuestion);
                    }
                }
            }
            else
            {
                LoadQuestion(Exam.FirstExamQuestion);
            }
        });

        public ICommand ToSelectQuestionCommand => new Command(async () =>
        {
            // The selection screen receives the groups, the current question for highlighting and
            // the exam name as its title data.
            var parameters = new Tuple<ObservableCollection<Grouping<ExamSection, ExamQuestion>>, ExamQuestion, string>(GroupedQuestions, CurrentQuestion, Exam.Name);

            var navigatedQuestion = await _navigationService.Navigate<ExamSelectQuestionViewModel, Tuple<ObservableCollection<Grouping<ExamSection, ExamQuestion>>, ExamQuestion, string>, ExamQuestion>(parameters);

            // A null result, e.g. a dismissed selection screen, keeps the current question.
            if (navigatedQuestion is object)
                LoadQuestion(navigatedQuestion);
        });
    }
}
