/*
 * Drives a barcode-scanning screen that hands a ZXing Result back to the view model that opened
 * it. Scanning and analysis start switched on. When the scanned command fires, the bound Result is
 * checked: the screen closes with it, or shows an alert and keeps analyzing. A flash toggle keeps
 * FlashIcon in step with IsFlashOn, and CloseCommand closes the screen with no result.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmHelpers;
using Xamarin.Forms;
using ZXing;

namespace CalreRel.Core.ViewModels.Scanner
{
    public class ScannerViewModel : BaseViewModel<object,Result>
    {
        /// <summary>
        /// Both flags start true so scanning and analysis run as soon as the view binds. FlashIcon
        /// starts at the same value the flash-off branch of IsFlashOn uses, so the icon matches the
        /// initial false flash state.
        /// </summary>
        public ScannerViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            IsScanning = true;
            IsAnalyzing = true;
            FlashIcon = "\uF241";
        }

        #region <<ViewModelResult>>
        
        /// <summary>
        /// The parameter is ignored; the screen takes no input.
        /// </summary>
        public override void Prepare(object parameter)
        {
        }
        
        #endregion

        #region <<Properties>>

        private bool _isAnalyzing;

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
        private bool _isScanning;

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
        private Result _result;

        public Result Result
        {
            get => _result;
            set
            {
                if (Equals(_result, value))
                {
                    return;
                }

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
                {
                    return;
                }
                
                // The icon is updated before the flag, so listeners to IsFlashOn already see the
                // matching FlashIcon.
                FlashIcon = value ? "\uF243" : "\uF241";
                SetProperty(ref _isFlashOn, value);
                // The command getter builds a new Command on every access, so raising its change
                // makes bound views fetch a fresh instance.
                RaisePropertyChanged(nameof(FlashOnOfCommand));
            }
        }
        private string _flashIcon;

        public string FlashIcon
        {
            get => _flashIcon;
            set
            {
                if (string.Equals(_flashIcon, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _flashIcon, value);
            }
        }

        #endregion
        
        #region <<Commands>>

        public ICommand CloseCommand => new Command(async () =>
        {
            // Closing with null tells the caller that no code was read.
            await _navigationService.Close<Result>(this, null);
        });

        public ICommand FlashOnOfCommand => new Command(() =>
        {
            IsFlashOn = !IsFlashOn;
        });
        public ICommand OnBarcodeScannedCommand => new Command(async () =>
        {
            // Analysis is turned off while the result is handled and turned back on only after the
            // close or the alert's await has completed.
            IsAnalyzing = false;
            
            // This command never sets Result itself; it must already hold the scan when the
            // command runs, and a null value keeps the screen open behind an alert.
            if (Result != null)
            {
                await _navigationService.Close(this, Result);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Kod okunamadı");
            }

            IsAnalyzing = true;
        });

        #endregion
        
    }
}
