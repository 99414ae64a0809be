/*
 * A barcode-scanner page model. Its flags, last ZXing result and flash icon glyph are exposed as
 * bindable properties, and its commands close the page or toggle the flash. When a scan is
 * reported, analysis pauses. If a result is set, the page closes and hands that result back to the
 * caller; otherwise an alert is shown. Analysis then resumes.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using Xamarin.Forms;
using ZXing;

namespace CalreRel.Core.ViewModels.Scanner
{
    /// <summary>
    /// The navigation parameter type is object and is ignored by Prepare; the value returned on
    /// close is a ZXing Result.
    /// </summary>
    public class ScannerViewModel : BaseViewModel<object, Result>
    {
        public ScannerViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            IsScanning = true;
            IsAnalyzing = true;
            FlashIcon = "\uF241";
        }

        public override void Prepare(object parameter)
        {
        }

        private bool _isAnalyzing;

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

        private Result _result;

        public Result Result
        {
            get => _result;
            set
            {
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
                if (_isFlashOn == value)
                    return;

                // The icon is switched before the flag, so bound views see both change in the same
                // setter call.
                FlashIcon = value ? "\uF243" : "\uF241";
                SetProperty(ref _isFlashOn, value);
                // The command getter builds a new Command on every read, so raising this change
                // makes bindings fetch a fresh instance.
                RaisePropertyChanged(() => FlashOnOfCommand);
            }
        }

        private string _flashIcon;
        public string FlashIcon
        {
            get => _flashIcon;
            set
            {
                if (string.Equals(_flashIcon, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _flashIcon, value);
            }
        }

        public ICommand CloseCommand => new Command( async () =>
            {
                // Closing with null gives the caller no result.
                await _navigationService.Close(this, null);
            });

        public ICommand FlashOnOfCommand => new Command(() =>
        {
            IsFlashOn = !IsFlashOn;
        });

        public ICommand OnBarcodeScannedCommand => new Command(async () =>
        {
            // Analysis is off while the close or alert is awaited, so further scans are not
            // analysed meanwhile.
            IsAnalyzing = false;
            if (Result != null)
            {
                await _navigationService.Close(this, Result);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Kod okunamadı", null, "Tamam");
            }
            IsAnalyzing = true;
        });
    }
}
