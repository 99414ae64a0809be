/*
 * Runs a camera scan screen for optical forms of one preselected exam. Bound commands toggle the
 * flash, show help, close the screen, rearm scanning and pass detected squares to subscribers.
 * When a barcode is scanned, the QR text in Result is looked up as an optical form, and the
 * matching online exam is loaded, checked against Param.ExamId and prepared. The captured bit
 * matrix and four corner points are then read into answers, and a successful read opens the batch
 * scan control screen and closes this one. Prepare must set Param before a scan is handled, and
 * IsAnalyzing stays false for the whole of a read.
 */
using Acr.UserDialogs;
using System;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core;
using CalreRel.Core.Models;
using MvvmCross.Navigation;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using CalreRel.Core.Models.MobilOptik.Params;

namespace CalreRel.Core.ViewModels.BatchScan
{
    /// <summary>
    /// Param is received through Prepare, and its ExamId is the only exam a scanned form is
    /// accepted for.
    /// </summary>
    public class BatchOptikViewModel : BaseViewModel<BatchOptikParam, OmrResult>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IOpticalFormService _opticalFormService;
        private readonly IOmrService _omrService;
        private readonly IExamService _tryingExamService;

        /// <summary>
        /// Toggling goes through the IsFlashOn setter, which also swaps FlashIcon and renotifies
        /// FlashOnOfCommand.
        /// </summary>
        private void FlashOnOfOpticForm()
        {
            IsFlashOn = !IsFlashOn;
        }
        private async void HelpOpticForm()
        {
            await HelpAlert();
        }
        private async void CloseOpticForm()
        {
            await _navigationService.Close(this);
        }
        private void RefreshOpticForm()
        {
            // Sets both flags back on so the view resumes detection after a read or a failed
            // attempt.
            IsScanning = true;
            IsAnalyzing = true;
        }
        private void SupportOpticForm(Square evnt)
        {
            // A detected square is dropped when nothing has subscribed to the event.
            this.SquareDetectedEvent?.Invoke(evnt);
        }
        private async void BarcodeOpticForm()
        {
            // Cleared first so analysis is paused while the awaited lookups and the read run; it
            // is set back at the end.
            IsAnalyzing = false;
            if (Result != null)
                try
                {

                    // The QR text is the lookup key, and a null form falls through to the else
                    // branch's "no related content" alert.
                    var entityOpticalForm = await _opticalFormService.GetOpticalFormAsync(Result.QrResult.Text);
                    if (entityOpticalForm != null)
                    {
                        // The loading dialog is disposed when the using block ends, so it covers
                        // the exam fetch, the OMR read and the navigation.
                        using (UserDialogs.Instance.Loading("Optik Form Okunuyor, lütfen telefonu hareket ettirmeyiniz.", null, null, true))
                        {
                            // Only the two trying-exam types pass, and every other type throws an
                            // ArgumentException whose message the first catch shows to the user.
                            switch (entityOpticalForm.EntityType)
                            {
                                // bu optik form Genel Deneme
                                case QrCodeType.GeneralTryingExam:
                                // bu optik form Zümre Deneme
                                case QrCodeType.ClassroomTryingExam:
                                    var exam = await _tryingExamService.GetOnlineExamAsync(entityOpticalForm.ExamGuid, entityOpticalForm.EnumBookLetType);
                                    // Rejects a form from a different exam. A null exam raises a
                                    // NullReferenceException instead, which the general catch
                                    // reports generically and logs.
                                    if (exam.Id != Param.ExamId)
                                    {
                                        throw new ArgumentException(
                                           "Okuttuğunuz optik form seçtiğiniz Denemeye ait olmadığı için optik form okunamadı. Seçili deneme ile uyumlu optik form ile tekrar deneyiniz.");
                                    }
                                    foreach (var section in exam.Sections)
                                    {
                                        foreach (var question in section.Questions)
                                        {
                                            // Each question gets a new OptionGroup sized from its
                                            // OptionCount, replacing any previous one.
                                            question.OptionGroup = new Models.Options.OptionGroup(question.OptionCount);
                                            // Gives each question a 1-based position within its
                                            // own section, so the third question of a section gets
                                            // 3 and numbering restarts in every section. IndexOf
                                            // returns the first matching entry.
                                            question.SectionQuestionNumber = section.Questions.IndexOf(question) + 1;
                                        }
                                    }
                                    // Attaches the loaded exam to the form entity, which is then
                                    // passed whole to ReadOpticalForm.
                                    entityOpticalForm.TryingExamModel = exam;
                                    break;
                                case QrCodeType.Ohbs:
                                case QrCodeType.OnlineOptic:
                                case QrCodeType.OnlineQuestion:
                                case QrCodeType.LessonTest:
                                case QrCodeType.LessonTestAnswerKey:
                                default:
                                    throw new ArgumentException("Okutulan optik form deneme olmalı, lütfen deneme optik formu ile tekrar deneyiniz.");

                            }

                            // Passes OpticalFormPoints entries 0 to 3 in order. With fewer than
                            // four entries the indexer throws, and the general catch handles it.
                            var readedOpticalFormResult = _omrService.ReadOpticalForm(Result.BitMatrix, Result.OpticalFormPoints[0], Result.OpticalFormPoints[1], Result.OpticalFormPoints[2], Result.OpticalFormPoints[3], entityOpticalForm, "");


                            // A new OmrResult carrying only the form's QR code type is attached to
                            // the read result.
                            OmrResult omrResult = new OmrResult()
                            {

                                QrCodeType = entityOpticalForm.EntityType
                            };
                            readedOpticalFormResult.OmrResult = omrResult;
                            switch (omrResult.QrCodeType)
                            {
                                case QrCodeType.GeneralTryingExam: // bu optik form Genel Deneme
                                case QrCodeType.ClassroomTryingExam: // bu optik form Zümre Deneme
                                    using (UserDialogs.Instance.Loading("Optik Form okundu, kontrol ve düzenleme ekranına yönlendiriliyorsunuz.", null, null, true))
                                    {
                                        // Marks the read exam as a mobile optic read whose section
                                        // questions already exist before it is handed to the
                                        // control screen.
                                        readedOpticalFormResult.TryingExamModel.IsMobilOptik = true;
                                        readedOpticalFormResult.TryingExamModel.SectionQuestionCreated = true;

                                        var controlParam = new Models.BatchScan.Params.BatchScanControlParam()
                                        {
                                            Exam = readedOpticalFormResult.TryingExamModel,
                                            BatchOptikParam = Param
                                        };

                                        // ContinueWith with an async lambda yields a nested task,
                                        // and awaiting the outer one doesn't wait for Close. The
                                        // method carries on while this screen closes after
                                        // navigation completes.
                                        await _navigationService.Navigate<BatchScanControlViewModel, Models.BatchScan.Params.BatchScanControlParam>(controlParam).ContinueWith(async res => await _navigationService.Close(this));
                                        // Leaves both the using block, which disposes the second
                                        // loading dialog, and the switch.
                                        break;
                                    }
                                default:
                                    throw new ArgumentException("Okutulan optik form deneme olmalı, lütfen deneme optik formu ile tekrar deneyiniz.");
                            }
                        }

                    }
                    else
                        await UserDialogs.Instance.AlertAsync("Optik Form ile ilişkili içerik bulunamadı.", null, "Tamam");
                }
                catch (ArgumentException ex)
                {
                    // ArgumentException messages are shown verbatim, so the messages thrown above
                    // double as user-facing text.
                    await UserDialogs.Instance.AlertAsync(ex.Message, null, "Tamam");
                }
                catch (Exception ex)
                {
                    // Any other failure gets a generic alert and is logged.
                    await UserDialogs.Instance.AlertAsync("Optik Form okunamadı");
                    ex.Log();
                }
            else
                await UserDialogs.Instance.AlertAsync("Optik Form okunamadı", null, "Tamam");
            // Reached after a success, a missing form, a missing Result and both catch paths, so
            // analysis is always re-enabled there.
            IsAnalyzing = true;
        }


        /// <summary>
        /// Signature for subscribers that receive each Square forwarded by OnSquareDetectedCommand.
        /// </summary>
        public delegate void SquareDetectedDelegate(Square square);

        public event SquareDetectedDelegate SquareDetectedEvent;

        public BatchOptikViewModel(IMvxNavigationService navigationService,
            IOpticalFormService opticalFormService,
            IOmrService omrService,
            IExamService tryingExamService)
        {
            _navigationService = navigationService;
            _opticalFormService = opticalFormService;
            _omrService = omrService;
            _tryingExamService = tryingExamService;
            // Scanning and analysis start enabled, and FlashIcon starts at the same value the
            // IsFlashOn setter uses for false, matching the field's default.
            IsScanning = true;
            IsAnalyzing = true;
            FlashIcon = "\U000f0241";
        }




        private Models.MobilOptik.Params.BatchOptikParam _param;
        public Models.MobilOptik.Params.BatchOptikParam Param
        {
            get => _param;
            set
            {
                // Returning early on equal values skips a redundant change notification.
                if (Equals(_param, value))
                    return;
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }


        public override void Prepare(Models.MobilOptik.Params.BatchOptikParam param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            // Help shows once. The setting is cleared only after the awaited alert is dismissed.
            if (AppContext.Settings.ShowOpticHelpFirstTime)
            {
                await HelpAlert();
                AppContext.Settings.ShowOpticHelpFirstTime = false;
            }
        }

 

        private bool _isAnalyzing;
        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set
            {
                // Unchanged values return early, so bindings get no notification.
                if (_isAnalyzing == value)
                    return;

                SetProperty(ref _isAnalyzing, value);
            }
        }
        private AbsoluteLayout.IAbsoluteList<ContentView> _frames;
        public AbsoluteLayout.IAbsoluteList<ContentView> Frames
        {
            get => _frames;
            set
            {
                // Equals compares by reference unless the list type overrides it.
                if (Equals(_frames, value))
                    return;
                SetProperty(ref _frames, value);
            }
        }


        private bool _isScanning;
        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                if (_isScanning == value)
                    return;
                SetProperty(ref _isScanning, value);
            }
        }

        private OmrResult _result;
        public OmrResult Result
        {
            get => _result;
            set
            {
                // A new but equal result is ignored, so no change is raised.
                if (Equals(_result, value))
                    return;
                SetProperty(ref _result, value);
            }
        }

        private bool _isFlashOn;
        public bool IsFlashOn
        {
            get => _isFlashOn;
            set
            {
                if (_isFlashOn == value) return;
                // Picks one of two icon strings from the new value, so the icon always follows the
                // flag.
                FlashIcon = value ? "\U000f0243" : "\U000f0241";
                SetProperty(ref _isFlashOn, value);
                // The getter builds a new Command on every read, so this notification makes
                // bindings fetch a new instance.
                RaisePropertyChanged(() => FlashOnOfCommand);
            }
        }

        private string _flashIcon;
        public string FlashIcon
        {
            get => _flashIcon;
            set
            {
                // Ordinal comparison treats strings as equal only when their characters match
                // exactly.
                if (string.Equals(_flashIcon, value, StringComparison.Ordinal)) return;
                SetProperty(ref _flashIcon, value);
            }
        }

        /// <summary>
        /// Expression-bodied, so each get returns a new Command wrapping the same handler.
        /// </summary>
        public ICommand FlashOnOfCommand => new Command(FlashOnOfOpticForm);

        public ICommand HelpCommand => new Command(HelpOpticForm);

        /// <summary>
        /// Shared by Initialize's first-run prompt and HelpCommand, and awaited so callers resume
        /// only after dismissal.
        /// </summary>
        public async Task HelpAlert() => await UserDialogs.Instance.AlertAsync(
                    new AlertConfig
                    {
                        Message =
                            "Telefonunuzu optik formun köşelerinde bulunan kareleri ekranınızdaki kırmıza alanların içerisine denk getirecek şekilde tutunuz. Okuma işlemi otomatik olarak başlayacaktır. Okutma işlemi tamamlandığında okutulan sonuçların kontrol ekranına yönlendirileceksiniz, bu ekranda varsa yanlış okumalar düzeltip sonucu kaydedebilirsiniz. \n Okutma yapılan ortamdaki ışığın yeterli olmasına dikkat ediniz.\n Okuttuğunuz formun düzgün, kırışmamış olmasına ve işaretlemelerin yeterli oranda belirgin olmasına dikkat ediniz. ",
                        OkText = "Tamam"
                    }
                    );
        public ICommand CloseCommand => new Command(CloseOpticForm);

        public ICommand RefreshCommand => new Command(RefreshOpticForm);

        /// <summary>
        /// Typed command: the view supplies the Square that is forwarded to SquareDetectedEvent.
        /// </summary>
        public ICommand OnSquareDetectedCommand => new Command<Square>(SupportOpticForm);

        /// <summary>
        /// Takes no parameter and works on Result, which the view must set before executing it.
        /// </summary>
        public ICommand OnBarcodeScannedCommand => new Command(BarcodeOpticForm);
    }
}
