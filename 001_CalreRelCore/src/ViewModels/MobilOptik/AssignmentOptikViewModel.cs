/*
 * Backs an optical-form scanning screen that reads a QR code and four corner points, then grades
 * the marked answers. Prepare stores the assignment parameter and commands drive the rest. When
 * OnBarcodeScannedCommand runs, it looks up the form by the QR text already held in Result and
 * loads extra data depending on the form's entity type. It then asks the OMR service to read the
 * bitmap within the four corner points. IsAnalyzing is false while this runs and is set back to
 * true at the end, and only exam results go on to the result page, after which this screen closes.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Assignments.Params;
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Test;
using CalreRel.Core;
using CalreRel.Core.Models;
using MvvmCross.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static Xamarin.Forms.AbsoluteLayout;
using Command = Xamarin.Forms.Command;

namespace CalreRel.Core.ViewModels.MobilOptik
{
    public class AssignmentOptikViewModel : BaseViewModel<AssignmentOptikParam,OmrResult>
    {
        /// <summary>
        /// Injected services are assigned once in the constructor and never reassigned.
        /// </summary>
        private readonly IMvxNavigationService _navigationService;
        private readonly IOpticalFormService _opticalFormService;
        private readonly IOmrService _omrService;
        private readonly IExamService _tryingExamService;
        /// <summary>
        /// Only Prepare sets this; the exam-result branch later reads StudentId and AssignmentId
        /// from it.
        /// </summary>
        private AssignmentOptikParam _param;
        private bool _isAnalyzing;
        private IAbsoluteList<ContentView> _frames;
        private bool _isScanning;
        private OmrResult _result;
        private bool _isFlashOn;
        private string _flashIcon;
        /// <summary>
        /// Raised by OnSquareDetectedCommand so other code can react to each detected corner square
        /// without going through bindings.
        /// </summary>
        public event SquareDetectedDelegate SquareDetectedEvent;

        public AssignmentOptikViewModel(
            IMvxNavigationService navigationService,
            IOpticalFormService opticalFormService,
            IOmrService omrService,
            IExamService tryingExamService)
        {
            _navigationService = navigationService;
            _opticalFormService = opticalFormService;
            _omrService = omrService;
            _tryingExamService = tryingExamService;
            // Scanning and analysis both start enabled, so the screen reads input as soon as it
            // opens; RefreshCommand restores the same two values.
            IsScanning = true;
            IsAnalyzing = true;
            FlashIcon = "\uDB80\uDE41";
        }

        public AssignmentOptikParam Param
        {
            get => _param;
            set => SetProperty(ref _param, value);
        }

        /// <summary>
        /// Runs before the view model is shown and is the only place Param gets its value.
        /// </summary>
        public override void Prepare(AssignmentOptikParam param)
        {
            Param = param;
        }

        /// <summary>
        /// The equality check returns before SetProperty, so setting the same value raises no
        /// change notification.
        /// </summary>
        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set
            {
                if (_isAnalyzing == value)
                {
                    return;
                }

                SetProperty(ref _isAnalyzing, value);
            }
        }

        /// <summary>
        /// Bindable list of frame views; nothing in this class reads or writes it apart from the
        /// property itself.
        /// </summary>
        public IAbsoluteList<ContentView> Frames
        {
            get => _frames;
            set => SetProperty(ref _frames, value);
        }

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                if (_isScanning == value)
                {
                    return;
                }

                SetProperty(ref _isScanning, value);
            }
        }

        /// <summary>
        /// Holds the scan outcome. OnBarcodeScannedCommand needs its QrResult.Text, BitMatrix and
        /// at least four OpticalFormPoints, so it must be set before that command runs.
        /// </summary>
        public OmrResult Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        public bool IsFlashOn
        {
            get => _isFlashOn;
            set
            {
                if (_isFlashOn == value)
                {
                    return;
                }

                // The icon is updated before the flag changes, so the icon and the state stay
                // matched; FlashOnOfCommand is raised as well so bindings fetch it again.
                FlashIcon = value ? "\uDB80\uDE43" : "\uDB80\uDE41";
                SetProperty(ref _isFlashOn, value);
                RaisePropertyChanged(() => FlashOnOfCommand);
            }
        }

        public string FlashIcon
        {
            get => _flashIcon;
            set
            {
                if (_flashIcon == value)
                {
                    return;
                }

                SetProperty(ref _flashIcon, value);
            }
        }

        /// <summary>
        /// Each read returns a new Command that flips IsFlashOn, which also swaps the icon through
        /// the setter.
        /// </summary>
        public ICommand FlashOnOfCommand => new Command(() => IsFlashOn = !IsFlashOn);

        public ICommand HelpCommand => new Command(async () =>
        {
            await UserDialogs.Instance.AlertAsync(new AlertConfig()
            {
                Message =
                    "Optik formunuzda köşelerde bulunan kareleri ekranınızdaki kırmıza alanlara denk getirecek şekilde tutunuz. Okuma işlemi otomatik olarak başlayacaktır.",
                OkText = "Tamam"
            });
        });

        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

        /// <summary>
        /// Turns scanning and analysis back on, for example after a failed read left the screen
        /// idle.
        /// </summary>
        public ICommand RefreshCommand => new Command(() =>
        {
            IsScanning = true;
            IsAnalyzing = true;
        });

        /// <summary>
        /// Forwards a Square from the view to SquareDetectedEvent; if no handler is attached,
        /// nothing happens.
        /// </summary>
        public ICommand OnSquareDetectedCommand => new Command<Square>(evnt =>
        {
            SquareDetectedEvent?.Invoke(evnt);
        });

        public ICommand OnBarcodeScannedCommand => new Command(async () =>
        {
            // Pauses analysis while this form is processed; every path that does not throw past
            // the catch reaches the reset at the end.
            IsAnalyzing = false;

            if (Result != null)
            {
                try
                {
                    // The QR text is the lookup key; a null reply shows the "content not found"
                    // alert in the else branch.
                    var opticalForm = await _opticalFormService.GetOpticalFormAsync(Result.QrResult.Text);
                    if (opticalForm != null)
                    {
                        using (UserDialogs.Instance.Loading("Optik Formunuz Okunuyor..."))
                        {
                            OpticalFormModel omrResult;
                            // Prepares each entity type before reading: exam results build their
                            // option list, trying-exam and library results load the online exam,
                            // and the other known types need nothing. An unknown type throws, and
                            // the catch below turns that into an alert.
                            switch (opticalForm.EntityType)
                            {
                                case QrCodeType.ExamResult:
                                    opticalForm.TestModel.CreateQuestionOptions();
                                    break;
                                case QrCodeType.TryingExamResult:
                                case QrCodeType.LibraryMaterialExamResult:
                                    var onlineExammodel = await _tryingExamService.GetOnlineExamAsync(opticalForm.ExamGuid, opticalForm.EnumBookLetType);
                                    foreach (var section in onlineExammodel.Sections)
                                    {
                                        foreach (var question in section.Questions)
                                        {
                                            // Each question gets an option group sized by its
                                            // OptionCount, and a number counted from 1 within its
                                            // section: the third question in a section gets 2 + 1
                                            // = 3.
                                            question.OptionGroup = new OptionGroup(question.OptionCount);
                                            question.SectionQuestionNumber = section.Questions.IndexOf(question) + 1;
                                        }
                                    }
                                    opticalForm.TryingExamModel = onlineExammodel;
                                    break;
                                case QrCodeType.OpticalForm:
                                case QrCodeType.BookExamResult:
                                case QrCodeType.PracticeExamResult:
                                case QrCodeType.HomeworkResult:
                                    break;
                                default:
                                    throw new Exception("result içerisinde QrCodeType gelmedi");
                            }

                            // The four corner points are passed in index order 0 to 3 together
                            // with the prepared form, and the result's TestModel is read for exam
                            // results below.
                            omrResult = _omrService.ReadOpticalForm(Result.BitMatrix,
                                Result.OpticalFormPoints[0], Result.OpticalFormPoints[1],
                                Result.OpticalFormPoints[2], Result.OpticalFormPoints[3], opticalForm,
                                "");
                            // A new OmrResult replaces whatever ReadOpticalForm set, carrying over
                            // only the entity type so the next switch can branch on it.
                            omrResult.OmrResult = new OmrResult()
                            {
                                QrCodeType = opticalForm.EntityType
                            };
                            switch (omrResult.OmrResult.QrCodeType)
                            {
                                case QrCodeType.ExamResult:
                                    // Marks the test as mobile-read and adds the student and
                                    // assignment from Param before it is passed to the result
                                    // page.
                                    omrResult.TestModel.IsMobilOptik = true;
                                    omrResult.TestModel.StudentId = Param.StudentId;
                                    omrResult.TestModel.AssignmentId = Param.AssignmentId;
                                    // After navigating to the result view, the continuation closes
                                    // this scanner so it does not stay on the back stack.
                                    await _navigationService
                                        .Navigate<AssignmentTestResultViewModel, TestModel>(
                                            omrResult.TestModel)
                                        .ContinueWith(res => _navigationService.Close(this));
                                    break;
                                case QrCodeType.OpticalForm:
                                case QrCodeType.TryingExamResult:
                                case QrCodeType.BookExamResult:
                                case QrCodeType.LibraryMaterialExamResult:
                                case QrCodeType.PracticeExamResult:
                                case QrCodeType.HomeworkResult:
                                    break;
                                default:
                                    throw new Exception("result içerisinde QrCodeType gelmedi");
                            }
                        }
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Optik Form ile ilişkili içerik bulunamadı.", null, "Tamam");
                    }
                }
                catch (Exception e)
                {
                    await UserDialogs.Instance.AlertAsync("Optik Form okunamadı");
                    Logs.Log(e);
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Optik Form okunamadı", null, "Tamam");
            }

            // Turns analysis back on after success, a missing form, a missing Result or a caught
            // error, so the next scan can be handled.
            IsAnalyzing = true;
        });
        
        /// <summary>
        /// Signature used by SquareDetectedEvent: it takes one detected Square.
        /// </summary>
        public delegate void SquareDetectedDelegate(Square e);
    }
}
