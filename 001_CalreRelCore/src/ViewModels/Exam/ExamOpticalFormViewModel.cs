/*
 * Drives an exam's answer-sheet page: it receives a TryingExamModel through Prepare and exposes
 * commands that start, finish or leave the exam, or open the optical scan page. Exam is the shared
 * state every command reads, so Prepare must run before any command fires. Finishing and closing
 * pause the exam timer while a confirmation dialog is open, then resume it or move on. Once
 * Exam.IsSolved is true, the commands stop changing the timer and mostly just close the page or
 * show an alert.
 */
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Exam;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Exam
{
    public class ExamOpticalFormViewModel : BaseViewModel<TryingExamModel>
    {
        /// <summary>
        /// Set only through Prepare; no command checks it for null.
        /// </summary>
        private TryingExamModel _exam;


        /// <summary>
        /// The initial label is written to the field, so no change notification is raised at
        /// construction.
        /// </summary>
        public ExamOpticalFormViewModel(IMvxNavigationService navigationService)
        {
            _startButtonText = "Sınava Başla / Devam Et";
            _navigationService = navigationService;
        }

        public global::CalreRel.Core.Models.Exam.TryingExamModel Exam
        {
            get => _exam;
            set
            {
                // Assigning the same instance returns before SetProperty, so bindings get no
                // redundant notification.
                if (Equals(_exam, value))
                    return;
                SetProperty(ref _exam, value);
            }
        }

        private string _startButtonText;
        public string StartButtonText
        {
            get => _startButtonText;
            set
            {
                // Ordinal comparison means only an actual character change raises PropertyChanged.
                if (string.Equals(_startButtonText, value, StringComparison.Ordinal))
                    return;
                _startButtonText = value;
                RaisePropertyChanged(nameof(StartButtonText));
            }
        }

        /// <summary>
        /// The navigation parameter becomes the exam every command acts on.
        /// </summary>
        public override void Prepare(TryingExamModel tryingExamModel)
        {
            Exam = tryingExamModel;
        }

        /// <summary>
        /// Each read of the property builds a new Command, so no command state survives between
        /// reads.
        /// </summary>
        public ICommand FinishTestCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await FinishTest();
                });
            }
        }

        private async Task FinishTest()
        {
            if (!Exam.IsSolved)
            {
                // The pause lasts while the confirmation is open; it is undone in the decline
                // branch below.
                Exam.Timer.ChangeTimerStatus(TimerStatusEnum.Pause);

                var isOk = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                {
                    Message = "Sınavı tamamlamak istediğinize emin misiniz?",
                    OkText = T("common_yes"),
                    CancelText = T("common_no")
                });

                if (isOk)
                {
                    using (UserDialogs.Instance.Loading("Sonucunuz hesaplanıyor"))
                    {
                        try
                        {
                            // Marking the exam solved before navigating makes the other commands
                            // take their solved branches from now on.
                            Exam.IsSolved = true;
                            StartButtonText = "Sınavı Tamamladın";

                            // The result page gets this attempt paired with a null UserExamResult.
                            var examResult = Tuple.Create(Exam, null as global::CalreRel.Core.Models.UserResult.UserExamResult);

                            await _navigationService.Navigate<ViewModels.Exam.ExamResultViewModel, Tuple<global::CalreRel.Core.Models.Exam.TryingExamModel, global::CalreRel.Core.Models.UserResult.UserExamResult>>(examResult);

                            return;

                        }
                        catch (Exception)
                        {
                            // Any failure ends the method quietly; the using block still disposes
                            // the loading indicator.
                            return;
                        }

                    }
                }
                else
                {
                    // Declining resumes the timer paused above.
                    Exam.Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                }
            }
            else
            {

                // An exam already solved only shows an alert and leaves the timer untouched.
                await UserDialogs.Instance.AlertAsync("Sınav tamamlanmış!");

            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (!Exam.IsSolved)
                    {
                        // Saving the running state lets a cancelled exit restart the timer only if
                        // it was running before the dialog.
                        var currentExamStatus = Exam.Timer.TimerIsActive;

                        if (currentExamStatus == true)
                        {
                            Exam.Timer.ChangeTimerStatus(TimerStatusEnum.Pause);
                        }

                        var isOk = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                        {
                            Title = "Sınavdan çıkmak istediğinize emin misiniz?",
                            Message = "Eğer sınavdan çıkarsanız işaretlediğiniz cevaplar silinecektir.",
                            OkText = T("common_yes"),
                            CancelText = T("common_no")
                        });

                        if (isOk)
                        {
                            // ContinueWith closes this page after ClearAll's task completes.
                            await Exam.ClearAll()
                                .ContinueWith(next => _navigationService.Close(this));
                        }
                        else if (currentExamStatus == true)
                        {
                            Exam.Timer.ChangeTimerStatus(TimerStatusEnum.Start);
                        }
                    }
                    else
                    {
                        // A solved exam closes with no confirmation and no clearing.
                        await _navigationService.Close(this);
                    }
                });
            }
        }

        public ICommand StartExamCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // An unsolved exam restarts its timer; a solved one closes the page instead.
                    if (!Exam.IsSolved)
                    {
                        Exam.Timer.ChangeTimerStatus(TimerStatusEnum.Start);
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
                    // This page closes after the optical scan navigation's task completes.
                    await _navigationService.Navigate<ViewModels.MobilOptik.MobilOptikViewModel, object, CalreRel.Core.Models.OmrResult>(new object()).ContinueWith(res => _navigationService.Close(this));
                });
            }
        }
    }
}
