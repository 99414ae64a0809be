/*
 * Drives a barcode scanner page: the view sets Result to the decoded code and fires
 * OnBarcodeScannedCommand, which sends the code's text to the main service. The service answers
 * with a QR code type plus an entity payload. The payload is serialized to JSON and read back as
 * the model the matching page takes; the command then navigates there and closes the scanner.
 * IsAnalyzing is cleared while a code is being handled and set again afterward. The IsFlashOn
 * setter keeps the flash state and its icon string in step, and CloseCommand leaves without a
 * result.
 */
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.News;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Main;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.News;
using CalreRel.Core.ViewModels.Books;
using CalreRel.Core.ViewModels.Test;
using CalreRel.Core.ViewModels.VideoLessons;
using CalreRel.Core;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using Acr.UserDialogs;
using CalreRel.Core.ViewModels.OnlineExam;

namespace CalreRel.Core.ViewModels.Scanner
{
    public partial class ScannerViewModel : BaseViewModel<object, Result>
    {
        /// <summary>
        /// Holds one of two fixed icon strings, set first in the constructor and then only through
        /// the IsFlashOn setter.
        /// </summary>
        private string _flashIcon;
        private bool _isAnalyzing;
        private bool _isFlashOn;
        private bool _isScanning;
        /// <summary>
        /// Backing field for the last decoded barcode; OnBarcodeScannedCommand reads its Text and
        /// treats null as an unreadable code.
        /// </summary>
        private Result _result;

        /// <summary>
        /// Turns scanned text into a typed content descriptor; it is assigned once in the
        /// constructor and used only by OnBarcodeScannedCommand.
        /// </summary>
        private IMainService _mainService;


        public ScannerViewModel(IMvxNavigationService navigationService, IMainService mainService)
        {
            // Stores the navigation service that every command uses to open a target page or to
            // close this one.
            _navigationService = navigationService;
            _mainService = mainService;

            // Both flags start true, which is the same state OnBarcodeScannedCommand restores when
            // it finishes handling a code.
            IsScanning = true;
            IsAnalyzing = true;

            // Starts on the flash-off icon, the same string the IsFlashOn setter picks when the
            // value is false.
            FlashIcon = "\uDB80\uDE41";
        }

        /// <summary>
        /// The navigation parameter is ignored; all starting state comes from the constructor.
        /// </summary>
        public override void Prepare(object parameter)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the is analyzing.
        /// </summary>
        /// <value>The is analyzing.</value>
        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set
            {
                if (_isAnalyzing == value)
                    return;
                SetProperty(ref _isAnalyzing, value);
            }
        }

        /// <summary>
        /// Gets or sets if is barcode scanning.
        /// </summary>
        /// <value>The is scanning.</value>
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

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public Result Result
        {
            get => _result;
            set
            {
                // The static object.Equals handles null on either side, so clearing an already
                // null Result raises no notification.
                if (Equals(_result, value))
                    return;
                SetProperty(ref _result, value);
            }
        }

        /// <summary>
        /// Gets or sets is flash active.
        /// </summary>
        /// <value>The is flash on.</value>
        public bool IsFlashOn
        {
            get => _isFlashOn;
            set
            {
                if (_isFlashOn == value)
                    return;

                // The icon is switched before the flag is stored, so listeners to the IsFlashOn
                // change already see the matching icon; true picks the on string and false picks
                // the off string used in the constructor.
                FlashIcon = value ? "\uDB80\uDE43" : "\uDB80\uDE41";

                SetProperty(ref _isFlashOn, value);

                // The getter of FlashOnOfCommand builds a new Command on each read, so raising its
                // change makes bound controls fetch a fresh instance.
                RaisePropertyChanged(() => FlashOnOfCommand);
            }
        }

        /// <summary>
        /// Gets or sets the flash icon.
        /// </summary>
        /// <value>The flash icon.</value>
        public string FlashIcon
        {
            get => _flashIcon;
            set
            {
                // Ordinal comparison matches the icon strings character by character, with no
                // culture rules applied.
                if (string.Equals(_flashIcon, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _flashIcon, value);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
        {
            // Closes with a null result, so the page that opened the scanner gets null rather than
            // a Result when the user leaves without a scan.
            await _navigationService.Close<Result>(this, null);
        });

        /// <summary>
        /// Gets the flash command.
        /// </summary>
        public ICommand FlashOnOfCommand => new Command(() =>
        {
            // Only flips the flag; the IsFlashOn setter then updates the icon and raises the
            // notifications.
            IsFlashOn = !IsFlashOn;
        });

        /// <summary>
        /// Gets the barcode scanned command.
        /// </summary>
        public ICommand OnBarcodeScannedCommand => new Command(async () =>
        {
            // Analysis is cleared before any awaits and set back at the end of the command after
            // whichever branch runs.
            IsAnalyzing = false;

            // A null Result skips the lookup and falls through to the unreadable-code alert at the
            // bottom.
            if (Result != null)
            {
                // The service resolves the decoded text; a null answer leads to the no-content
                // alert rather than to the switch.
                var data = await _mainService.GetQrCodeResult(Result.Text);

                if (data != null)
                {
                    // The entity is serialized once here, and each case deserializes that JSON
                    // into its own concrete type, which turns the loosely typed payload into the
                    // model the target page expects.
                    var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                    var serializedObj = jsonConverter.SerializeObject(data.Entity);

                    switch (data.QrCodeType)
                    {
                        case QrCodeType.Test:
                            {
                                // A null model means the payload did not convert, and the user
                                // gets a retry alert instead of navigation.
                                var deserializeData = jsonConverter.DeserializeObject<TestModel>(serializedObj);

                                if (deserializeData != null)
                                {
                                    // The loading dialog stays up while the awaited navigation
                                    // runs and is dismissed when the using statement ends; the
                                    // continuation closes the scanner once navigation has
                                    // completed.
                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                        await _navigationService.Navigate<TestDetailViewModel, TestModel>(deserializeData)
                                            .ContinueWith(res =>
                                            {
                                                return _navigationService.Close(this);
                                            });
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", okText: "Tamam");
                                }
                            }
                            break;
                        case QrCodeType.Books:
                            {
                                // Same pattern as the test case, but the payload becomes a
                                // BookModel for the book detail page.
                                var deserializeData = jsonConverter.DeserializeObject<BookModel>(serializedObj);
                                if (deserializeData != null)
                                {
                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                        await _navigationService.Navigate<BookDetailViewModel, BookModel>(deserializeData)
                                            .ContinueWith(res =>
                                            {
                                                return _navigationService.Close(this);
                                            });
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", okText: "Tamam");
                                }
                            }
                            break;
                        case QrCodeType.Exam:
                            {
                                // Exam codes use no entity payload: a non-empty Guid is required,
                                // and it is passed with EnumBookLetType as a tuple, so Guid.Empty
                                // gives the retry alert.
                                if (data.Guid != Guid.Empty)
                                {
                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                        await _navigationService.Navigate<ExamPreviewViewModel, Tuple<Guid, int?>>(new Tuple<Guid, int?>(data.Guid, data.EnumBookLetType))
                                            .ContinueWith(res =>
                                            {
                                                return _navigationService.Close(this);
                                            });
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", okText: "Tamam");
                                }
                            }
                            break;
                        case QrCodeType.BookActivity:
                            {
                                // The activity model is wrapped in a tuple whose second item is
                                // always null for scanned codes.
                                var deserializeData = jsonConverter.DeserializeObject<BookActivityModel>(serializedObj);
                                if (deserializeData != null)
                                {
                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                        await _navigationService.Navigate<BookActivitiesViewModel, Tuple<BookActivityModel, int?>>(new Tuple<BookActivityModel, int?>(deserializeData, null))
                                            .ContinueWith(res =>
                                            {
                                                return _navigationService.Close(this);
                                            });
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", okText: "Tamam");
                                }
                            }
                            break;
                        case QrCodeType.BookCategory:
                            {
                                // The payload must deserialize as a pair of book and content,
                                // which is passed unchanged to the test list page.
                                var deserializeData = jsonConverter.DeserializeObject<Tuple<BookModel, BookContent>>(serializedObj);
                                if (deserializeData != null)
                                {
                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                        await _navigationService.Navigate<TestListViewModel, Tuple<BookModel, BookContent>>(deserializeData)
                                            .ContinueWith(res =>
                                            {
                                                return _navigationService.Close(this);
                                            });
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", okText: "Tamam");
                                }
                            }
                            break;
                        case QrCodeType.News:
                            {
                                var deserializeData = jsonConverter.DeserializeObject<NewsModel>(serializedObj);
                                if (deserializeData != null)
                                {
                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                        await _navigationService.Navigate<NewsViewModel, NewsModel>(deserializeData)
                                            .ContinueWith(res =>
                                            {
                                                return _navigationService.Close(this);
                                            });
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", okText: "Tamam");
                                }
                            }
                            break;
                        case QrCodeType.Browser:
                            {
                                // Browser codes carry a Uri that opens in the system-preferred
                                // browser instead of an app page; the scanner is still closed
                                // afterward.
                                var deserializeData = jsonConverter.DeserializeObject<BrowserModel>(serializedObj);
                                if (deserializeData != null)
                                {
                                    using (UserDialogs.Instance.Loading("Yükleniyor"))
                                        await Xamarin.Essentials.Browser.OpenAsync(deserializeData.Uri, BrowserLaunchMode.SystemPreferred)
                                            .ContinueWith(res =>
                                            {
                                                return _navigationService.Close(this);
                                            });
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", okText: "Tamam");
                                }
                            }
                            break;
                        case QrCodeType.VideoLesson:
                            {
                                // Video lesson codes need no payload: EntityId becomes the first
                                // tuple item and the second is null, with no retry alert on this
                                // path.
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                    await _navigationService.Navigate<VideoLessonContentsViewModel, Tuple<int, int?>>(new Tuple<int, int?>(data.EntityId, null))
                                        .ContinueWith(res =>
                                        {
                                            return _navigationService.Close(this);
                                        });
                            }
                            break;
                        case QrCodeType.VideoLessonContent:
                            {
                                // Here the entity is a bare integer parent id, paired with
                                // EntityId; for example, an entity of 12 with EntityId 40
                                // navigates with (12, 40).
                                var parentId = jsonConverter.DeserializeObject<int>(serializedObj);

                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                    await _navigationService.Navigate<VideoLessonContentsViewModel, Tuple<int, int?>>(new Tuple<int, int?>(parentId, data.EntityId))
                                        .ContinueWith(res =>
                                        {
                                            return _navigationService.Close(this);
                                        });
                            }
                            break;
                        case QrCodeType.VideoLessonVideo:
                            {
                                // The entity is a content id, paired with EntityId in a
                                // non-nullable tuple for the video player page, so both values
                                // must be present.
                                var contentId = jsonConverter.DeserializeObject<int>(serializedObj);

                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                    await _navigationService.Navigate<ViewVideoViewModel, Tuple<int, int>>(new Tuple<int, int>(contentId, data.EntityId))
                                        .ContinueWith(res =>
                                        {
                                            return _navigationService.Close(this);
                                        });
                            }
                            break;
                        // Any type without a case gets the same no-content alert as a null lookup
                        // result.
                        default:
                            await UserDialogs.Instance.AlertAsync("Kod ile ilişkili herhangi bir içerik bulunamadı.", okText: "Tamam");
                            break;
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("Kod ile ilişkili herhangi bir içerik bulunamadı.", okText: "Tamam");
                }
            }
            else
            {
                // Reached only when no barcode text was captured before the command ran.
                await UserDialogs.Instance.AlertAsync("Kod okunamadı", okText: "Tamam");
            }

            // Every path that completes without throwing reaches this line, so handling of the
            // next code becomes possible again.
            IsAnalyzing = true;
        });

        #endregion
    }
}
