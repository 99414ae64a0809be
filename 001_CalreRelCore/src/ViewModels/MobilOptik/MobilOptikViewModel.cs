/*
 * Drives a camera screen that reads a scanned optical answer form and opens the matching answer
 * view. The view sets Result and fires OnBarcodeScannedCommand. The command looks up form metadata
 * from the QR text and, for exam types, loads the exam. It then reads the marks from the bit
 * matrix and navigates to a test or exam form view, closing this screen once that navigation
 * finishes. IsAnalyzing is false while this runs and true again afterwards. The flash toggle keeps
 * FlashIcon matched to IsFlashOn.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.Test;
using CalreRel.Core;
using CalreRel.Core.Models;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.MobilOptik
{
    public class MobilOptikViewModel : BaseViewModel<object, OmrResult>
    {


        #region Definitions

        /// <summary>
        /// Signature for listeners that want each Square forwarded by OnSquareDetectedCommand.
        /// </summary>
        public delegate void SquareDetectedDelegate(Square square);

        public event SquareDetectedDelegate SquareDetectedEvent;

        readonly IOpticalFormService _opticalFormService;
        readonly IOmrService _omrService;
        /// <summary>
        /// Serves both TryingExam and BookExam QR types when the full exam has to be fetched.
        /// </summary>
        readonly IExamService _tryingExamService;

        #endregion

        public MobilOptikViewModel(IMvxNavigationService navigationService, IOpticalFormService opticalFormService,
            IOmrService omrService, IExamService tryingExamService)
        {
            // Assigns the navigation service field inherited from the base view model, which
            // CloseCommand and the scan handler use to close or leave this screen.
            _navigationService = navigationService;
            _opticalFormService = opticalFormService;
            _omrService = omrService;
            _tryingExamService = tryingExamService;
            // Both flags start true, the same state RefreshCommand restores.
            IsScanning = true;
            IsAnalyzing = true;
            // Uses the same glyph the IsFlashOn setter picks for false, so the initial icon
            // matches the flash being off.
            FlashIcon = "\uDB80\uDE41";
        }

        #region Methods

        public override void Prepare(object parameter)
        {
        }

        #endregion

        #region Properties

        private bool _isAnalyzing;

        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set => SetProperty(ref _isAnalyzing, value);
        }

        private AbsoluteLayout.IAbsoluteList<ContentView> _frames;

        public AbsoluteLayout.IAbsoluteList<ContentView> Frames
        {
            get => _frames;
            set => SetProperty(ref _frames, value);
        }

        private bool _isScanning;

        public bool IsScanning
        {
            get => _isScanning;
            set => SetProperty(ref _isScanning, value);
        }

        private OmrResult _result;

        public OmrResult Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        private bool _isFlashOn;

        public bool IsFlashOn
        {
            get => _isFlashOn;
            set
            {
                // Returning early on an unchanged value avoids swapping the icon and raising
                // notifications for no change.
                if (_isFlashOn == value) return;
                FlashIcon = value ? "\uDB80\uDE43" : "\uDB80\uDE41";
                SetProperty(ref _isFlashOn, value);
                // FlashOnOfCommand builds a new Command on every get, so this notification makes
                // bindings fetch a fresh instance after each toggle.
                RaisePropertyChanged(() => FlashOnOfCommand);
            }
        }

        private string _flashIcon;

        public string FlashIcon
        {
            get => _flashIcon;
            set => SetProperty(ref _flashIcon, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Toggles through the IsFlashOn setter, so the icon update and notifications happen there.
        /// </summary>
        public ICommand FlashOnOfCommand => new Command(() => { IsFlashOn = !IsFlashOn; });


        public ICommand HelpCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await UserDialogs.Instance.AlertAsync(new AlertConfig
                    {
                        Message =
                            "Optik formunuzda köşelerde bulunan kareleri ekranınızdaki kırmıza alanlara denk getirecek şekilde tutunuz. Okuma işlemi otomatik olarak başlayacaktır.",
                        OkText = "Tamam"
                    });
                });
            }
        }

        public ICommand CloseCommand
        {
            get { return new Command(async () => { await _navigationService.Close(this); }); }
        }

        /// <summary>
        /// Sets both flags back to their constructor values so the view can start another scan.
        /// </summary>
        public ICommand RefreshCommand => new Command(() =>
        {
            IsScanning = true;
            IsAnalyzing = true;
        });

        /// <summary>
        /// The null-conditional call makes a detection with no subscribers a no-op.
        /// </summary>
        public ICommand OnSquareDetectedCommand => new Command<Square>(evnt => SquareDetectedEvent?.Invoke(evnt));

        public ICommand OnBarcodeScannedCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Stays false for the whole handler and is set back to true at the end. A
                    // thrown exception is caught inside, so the flag is still restored on a failed
                    // read.
                    IsAnalyzing = false;

                    // Without a captured Result there is no QR text or image to work from, so only
                    // the failure alert is shown.
                    if (Result != null)
                    {
                        try
                        {
                            var result =
                                await _opticalFormService.GetOpticalFormAsync(Result.QrResult.Text);
                            if (result != null)
                            {
                                // The loading dialog stays up until the using block ends, which
                                // covers fetching, reading and navigation.
                                using (UserDialogs.Instance.Loading($"Optik Formunuz Okunuyor...", null, null, true))
                                {
                                    switch (result.EntityType)
                                    {
                                        // Test forms get their option groups built first, then
                                        // jump to the shared reading branch.
                                        case QrCodeType.Test:
                                            result.TestModel.CreateQuestionOptions(false);
                                            goto case QrCodeType.Lesson;
                                        // TryingExam and BookExam both load the exam for the
                                        // form's guid and booklet type, then jump to the shared
                                        // reading branch.
                                        case QrCodeType.TryingExam:
                                        case QrCodeType.BookExam:
                                            var exam =
                                                await _tryingExamService.GetOnlineExamAsync(result.ExamGuid,
                                                    result.EnumBookLetType);
                                            foreach (var section in exam.Sections)
                                            {
                                                foreach (var examQuestion in section.Questions)
                                                {
                                                    // Each question gets an option group sized by its
                                                    // own OptionCount.
                                                    examQuestion.OptionGroup = new OptionGroup(
                                                        examQuestion.OptionCount, false, null);
                                                    // This is a 1-based position inside the section: the
                                                    // third question of a section gets 3, whatever its
                                                    // number in the whole exam.
                                                    examQuestion.SectionQuestionNumber =
                                                        section.Questions.IndexOf(examQuestion) + 1;
                                                }
                                            }

                                            // Attaching the loaded exam lets ReadOpticalForm use
                                            // its sections and questions when reading marks.
                                            result.TryingExamModel = exam;

                                            goto case QrCodeType.Lesson;
                                        case QrCodeType.Lesson:
                                        case QrCodeType.Sinav:
                                        case QrCodeType.Branch:
                                        case QrCodeType.Subject:
                                            // Passes the captured bit matrix, the four points in
                                            // index order 0 to 3, and the form metadata, so the
                                            // reader can map marks onto the questions prepared
                                            // above.
                                            var optikForm = _omrService.ReadOpticalForm(Result.BitMatrix,
                                                Result.OpticalFormPoints[0], Result.OpticalFormPoints[1],
                                                Result.OpticalFormPoints[2], Result.OpticalFormPoints[3], result,
                                                "");
                                            // A new OmrResult holding only the QR type replaces
                                            // whatever the reader put there. The inner switch
                                            // therefore branches on the same type as the outer
                                            // one.
                                            optikForm.OmrResult = new OmrResult {QrCodeType = result.EntityType };
                                            switch (optikForm.OmrResult.QrCodeType)
                                            {
                                                case QrCodeType.Test:
                                                    optikForm.TestModel.IsMobilOptik = true;
                                                    // ContinueWith closes this screen after the
                                                    // navigation task completes, so the camera view does
                                                    // not stay on the back stack.
                                                    await _navigationService
                                                        .Navigate<TestOpticalFormViewModel, TestModel>(optikForm.TestModel)
                                                        .ContinueWith(res => _navigationService.Close(this));

                                                    break;
                                                case QrCodeType.TryingExam:
                                                case QrCodeType.BookExam:
                                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                                    {
                                                        optikForm.TryingExamModel.IsMobilOptik = true;
                                                        // This flag is set because the section question
                                                        // numbers were already assigned in the loop above.
                                                        optikForm.TryingExamModel.SectionQuestionCreated = true;
                                                        await _navigationService
                                                            .Navigate<ExamOpticalFormViewModel, OnlineExamModel>(
                                                                optikForm.TryingExamModel)
                                                            .ContinueWith(res => _navigationService.Close(this));
                                                    }

                                                    break;
                                                case QrCodeType.Lesson:
                                                case QrCodeType.Sinav:
                                                case QrCodeType.Branch:
                                                // For these types the form is read, but no screen is
                                                // opened.
                                                case QrCodeType.Subject:
                                                    break;
                                                default:
                                                    throw new Exception("result içerisinde QrCodeType gelmedi");
                                            }

                                            break;
                                        default:
                                            // An unknown type throws inside the try, so the user
                                            // ends up with the read-failed alert.
                                            throw new Exception("result içerisinde QrCodeType gelmedi");
                                    }
                                }
                            }
                            else
                            {
                                // The lookup returned nothing for this QR text, so the user is
                                // told no content was found instead of being shown a read error.
                                await UserDialogs.Instance.AlertAsync("Optik Form ile ilişkili içerik bulunamadı.",
                                    okText: "Tamam");
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure from lookup, exam loading, reading or navigation ends
                            // here. The user sees an alert and the exception is logged.
                            await UserDialogs.Instance.AlertAsync("Optik Form okunamadı");
                            e.Log();
                        }
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Optik Form okunamadı", okText: "Tamam");
                    }

                    IsAnalyzing = true;
                });
            }
        }

        #endregion
    }
}
