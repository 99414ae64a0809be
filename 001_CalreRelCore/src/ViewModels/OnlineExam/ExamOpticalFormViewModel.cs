/*
 * Drives the answer-sheet screen for one online exam. Prepare supplies the exam model, and
 * Initialize gives each question its option group and its number within its section, then
 * publishes the questions grouped by section. An externally assigned Timer and the exam's state
 * produce the start button label and the blocked flag, and TimerStatusChange re-raises both.
 * FinishExam collects every section's answers, submits them through the exam service and, on
 * success, marks the exam complete and opens a result screen chosen from the response. Prepare has
 * to run before Initialize and before any bound property is read, because all of them dereference
 * Exam.
 */
using Acr.UserDialogs;
using CalreRel.Core.Models;
using CalreRel.Core.AppContext;
using CalreRel.Core.Controls;
using CalreRel.Core.Enums;


using CalreRel.Core.Models.Common;

using CalreRel.Core.Models.ExamReport.Params;

using CalreRel.Core.Models.Options;
using CalreRel.Core.Models.OnlineExam;

using CalreRel.Core.Services;

using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.ExamReports;
using CalreRel.Core.ViewModels.MobilOptik;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using MvvmHelpers;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using OptionGroup = CalreRel.Core.Models.Options.OptionGroup;
using UserDialog = Acr.UserDialogs.UserDialogs;
namespace CalreRel.Core.ViewModels.OnlineExam
{
/// <summary>
/// Receives its exam through the MvvmCross parameter type OnlineExamModel. The finish, close and
/// start commands call Timer directly, so they depend on Timer having been assigned.
/// </summary>
public class ExamOpticalFormViewModel : BaseViewModel<OnlineExamModel>
    {

        private readonly IMvxNavigationService _navigationService;

        private readonly IExamService _examService;

        private readonly IWorkContext _workContext;

        private readonly INotificationService _notificationService;

        public ExamOpticalFormViewModel(
        IMvxNavigationService navigationService,
        IExamService examService, IWorkContext workContext, INotificationService notificationService)
        {
            _navigationService = navigationService;
            _examService = examService;
            _workContext = workContext;
            _notificationService = notificationService;
        }


        private OnlineExamModel _exam;
        public OnlineExamModel Exam
        {
            get => _exam;
            set
            {
                if (Equals(_exam, value))
                {
                    return;
                }

                // StartButtonText and IsBlocked are computed from Exam, so bindings must be told
                // to re-read them whenever the exam instance changes.
                SetProperty(ref _exam, value);

                RaisePropertyChanged(nameof(StartButtonText));
                RaisePropertyChanged(nameof(IsBlocked));
            }
        }

        /// <summary>
        /// Three outcomes: a completed exam always gets the completed label. Otherwise, no timer or
        /// a timer still in Start status gets the start label. Any other timer status, such as
        /// Pause, gets the continue label.
        /// </summary>
        public string StartButtonText
        {
            get
            {
                if (!Exam.CompletedByUser)
                {
                    if (Timer is not null)
                    {
                        if (Timer.TimerStatus == TimerStatusEnum.Start)
                        {
                            return "Sınava Başla";
                        }
                        else
                        {
                            return "Devam Et";
                        }
                    }
                    else
                    {
                        return "Sınava Başla";
                    }
                }
                else
                {
                    return "Sınav Tamamlandı";
                }
            }
        }
        /// <summary>
        /// MvvmCross calls Prepare with the navigation parameter before Initialize, which reads
        /// Exam immediately.
        /// </summary>
        public override void Prepare(OnlineExamModel tryingExamModel)
        {
            Exam = tryingExamModel;
        }

        private ObservableCollection<Grouping<ExamSection, ExamQuestion>> _groupedQuestions;
        public ObservableCollection<Grouping<ExamSection, ExamQuestion>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(_groupedQuestions, value))
                {
                    return;
                }

                SetProperty(ref _groupedQuestions, value);
            }

        }
        public override async Task Initialize()
        {

            // Setup only happens when the model reports its section questions are not yet created,
            // so previously set OptionGroup values and numbers are kept.
            if (!Exam.SectionQuestionCreated)
            {

                foreach (var item in Exam.Sections)
                {
                    foreach (var question in item.Questions)
                    {
                        question.OptionGroup = new OptionGroup(question.OptionCount);
                        // Numbering is 1-based and restarts in each section, so the third question
                        // of any section gets 3. IndexOf returns the first position matching by
                        // equality.
                        question.SectionQuestionNumber = item.Questions.IndexOf(question) + 1;
                    }
                }
            }
            // Grouping a section by itself yields one group per distinct section. Each Grouping
            // takes the section's own Questions list rather than the group's elements, so two
            // sections produce two groupings holding their full question lists.
            var groupingExam =
            Exam.Sections
            .GroupBy(exam => exam, (exam) => exam)
            .Select(sectionGroup =>
            new Grouping<ExamSection, ExamQuestion>(sectionGroup.Key, sectionGroup.Key.Questions));

            GroupedQuestions = new ObservableCollection<Grouping<ExamSection, ExamQuestion>>(groupingExam);

            await Task.Delay(100);

            if (Exam.IsMobilOptik)
            {

                // Totals are summed over all sections. For example, sections of 40 and 20
                // questions with 35 and 10 solved report 60 questions with 45 marked.
                UserDialog.Instance.Alert($"{Exam.Sections.Sum((c) => c.QuestionCount)} sorudan {Exam.Sections.Sum(c => c.SolvedQuestionCount)} soru işaretlenmiş olarak okundu. Bu ekrandan cevaplarınızı düzenleyebilirsiniz.", null, "Tamam");
            }
        }

        /// <summary>
        /// Public so the view can refresh the two timer-dependent properties after the timer's
        /// status changes outside this class.
        /// </summary>
        public void TimerStatusChange()
        {
            RaisePropertyChanged(() => StartButtonText);
            RaisePropertyChanged(() => IsBlocked);
        }

        public bool IsBlocked
        {
            get
            {
                // Operands are evaluated left to right with short-circuiting. The null check on
                // Timer comes before TimeIsUp and TimerIsActive, so a missing timer returns true
                // without dereferencing it. An admin with a running timer on an exam without a
                // time limit gets false.
                if ((!_workContext.CurrentUser.IsAdmin && Exam.ExamResultGuid.HasValue) || Timer is null || (Exam.IsTimeLimited && Timer.TimeIsUp) || !Timer.TimerIsActive)
                {

                    // Mobile optical-read exams are never blocked, even when a blocking condition
                    // holds.
                    return Exam.IsMobilOptik is false;
                }
                return false;
            }
        }

        /// <summary>
        /// Each read of the property creates a new Command instance.
        /// </summary>
        public ICommand FinishTestCommand => new Command(async () => await FinishExam());

        private TimerControl _timer;
        public TimerControl Timer
        {
            get => _timer;
            set
            {
                if (Equals(_timer, value))
                {
                    return;
                }

                // The field is assigned directly, so Timer itself needs its own change
                // notification next to the two derived properties.
                _timer = value;
                RaisePropertyChanged(nameof(StartButtonText));
                RaisePropertyChanged(nameof(IsBlocked));
                RaisePropertyChanged(nameof(Timer));
            }
        }

        private async Task FinishExam()
        {
            // Admins may submit even when the exam reports it cannot be solved. Anyone else in
            // that case only sees the already-completed alert.
            if (Exam.CanSolvable || _workContext.CurrentUser.IsAdmin)
            {
                // The timer is paused while the confirm dialog is open so the dialog doesn't use
                // up exam time. The "no" answer or a failed save starts it again.
                Timer.ChangeTimerStatus(TimerStatusEnum.Pause);
                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Message = "Sınavı tamamlamak istediğinize emin misiniz?", OkText = T("common_yes"), CancelText = T("common_no") }))
                {
                    using (UserDialogs.Instance.Loading("Sınavınız kaydediliyor"))
                    {
                        try
                        {
                            var userAnswers = new List<UserAnswers>();

                            foreach (var section in Exam.Sections)
                            {
                                // Each answer carries its per-section number and lesson id
                                // alongside the question id, because numbers repeat across
                                // sections.
                                userAnswers.AddRange(section.Questions.Select(c => new UserAnswers { QuestionId = c.Id, QuestionNumber = c.SectionQuestionNumber, UserAnswer = c.UserAnswer, LessonId = c.SectionLessonId }));
                            }
                            var exam = new FinishExamModel()
                            {
                                ExamId = Exam.Id,
                                RemainSeconds = (int)Timer.RemainingDuration.TotalSeconds,
                                UserAnswers = userAnswers,
                                BookLetType = (int?)Exam.BookLetType
                            };
                            var result = await _examService.FinishExam(exam);
                            if (result.IsSuccess)
                            {
                                using (UserDialogs.Instance.Loading(result.Description))
                                {
                                    // The reminder is scheduled one hour after the exam's end
                                    // date, and only when the exam has a special date whose end is
                                    // still in the future.
                                    if (Exam.IsHaveSpecialDate && Exam.ExamEndDate is not null && Exam.ExamEndDate > DateTime.Now)
                                    {
                                        await _notificationService.SendNotification($"{Exam.Name} tamamlandı. Hemen giriş yap, sınav analizini ve sıralamanı gör.", sendDate: Exam.ExamEndDate.Value.AddHours(1));
                                    }
                                    Exam.CompletedByUser = true;
                                    // Broadcasts completion so subscribers elsewhere can refresh
                                    // without a reference to this view model.
                                    MessagingCenter.Send("ExamMessaging", "ExamCompletedByUser");


                                    using (UserDialogs.Instance.Loading("Sonucunuza yönlendiriliyorsunuz"))
                                    {

                                        // Routing order: a RedirectUrl that parses as an integer
                                        // opens the report screen with that id, so "123" gives
                                        // ResultId 123. Failing that, ExtraData parsed as a Guid
                                        // opens the result screen. Otherwise the exam preview
                                        // opens. Every branch closes this screen before
                                        // navigating.
                                        if (!string.IsNullOrEmpty(result.RedirectUrl) && int.TryParse(result.RedirectUrl, out int resultId))
                                        {
                                            await _navigationService.Close(this);
                                            await _navigationService.Navigate<ReportResultViewModel, ReportResultParam>(new ReportResultParam { ResultId = resultId, ExamId = Exam.Id, IsExternal = false });

                                        }
                                        else
                                        {
                                            // A non-null ExtraData that is not a string makes the
                                            // cast throw, which lands in the catch below.
                                            if (Guid.TryParse((string)result.ExtraData, out Guid resultGuid))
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
                            }
                            else
                            {
                                // An unsuccessful result only shows the server's description. The
                                // completion flag and navigation are left untouched.
                                await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                            }
                        }
                        catch (Exception e)
                        {
                            // Exceptions are logged, the user is told, and the timer runs again.
                            CalreRel.Core.Logs.Log(e);
                            Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                            await UserDialogs.Instance.AlertAsync("Sınavınız kaydedilemedi. Lütfen tekrar deneyin.", null, "Tamam");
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
        /// <summary>
        /// For an unsolved exam it records whether the timer was running, pauses it while asking,
        /// and on "no" restarts it only if it was running before. A solved exam closes without
        /// asking.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
        {
            if (!Exam.IsSolved)
            {
                bool currentExamStatus = Timer.TimerIsActive;
                if (currentExamStatus)
                {
                    Timer.ChangeTimerStatus(TimerStatusEnum.Pause);

                }
                var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Title = "Sınavdan çıkmak istediğinize emin misiniz?", Message = "Eğer sınavdan çıkarsanız işaretlediğiniz cevaplar silinecektir.", OkText = T("common_yes"), CancelText = T("common_no") });
                if (result)
                {

                    await _navigationService.Close(this);
                }
                else
                {
                    if (currentExamStatus)
                    {
                        Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                    }
                }

            }
            else
            {
                await _navigationService.Close(this);
            }


        });


        public ICommand StartExamCommand => new Command(async () =>
        {
            // An unsolved exam starts or resumes the timer. A solved one just closes the screen.
            if (!Exam.IsSolved)
            {
                Timer.ChangeTimerStatus(TimerStatusEnum.Start);
            }
            else
            {
                await _navigationService.Close(this);
            }

        });

        public ICommand OpenMobilOptikCommand => new Command(async () =>
        {
            // Navigates to the optical reader expecting an OmrResult. ContinueWith closes this
            // screen once that navigation task finishes, whatever its result, and the Close it
            // starts is not awaited.
            await _navigationService.Navigate<MobilOptikViewModel, object, OmrResult>(new object()).ContinueWith(res => _navigationService.Close(this));
        });



        public ICommand OpenOptikFormQuestionsCommand => new Command<ExamSection>((async param =>
        {
            // The loading dialog stays up until the awaited navigation to the section's form
            // completes. The section and the exam name are passed together as the parameter.
            using (UserDialog.Instance.Loading("Yükleniyor"))
            {
                await _navigationService.Navigate<OptikFormViewModel, Tuple<ExamSection, string>>(new Tuple<ExamSection, string>(param, Exam.Name));
            }

        }));

    }
}
