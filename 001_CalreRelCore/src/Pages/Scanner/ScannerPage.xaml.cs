using System;
using CalreRel.Core.ViewModels.Scanner;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Common;

namespace CalreRel.Core.Pages.Scanner
{
    /// <summary>
    /// The QR scanner: the camera gives a picture, ZXing reads the code in it, and the view model's
    /// OnBarcodeScannedCommand handles the Result (null when no code could be read).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ScannerPage : MvxContentPage<ScannerViewModel>
    {
        public ScannerPage()
        {
            InitializeComponent();
        }

        private async void OnCameraClicked(object sender, EventArgs e)
        {
            var photo = await FilePicker.PickAsync(new PickOptions { PickerTitle = "QR kodu okutun" });
            if (photo == null || !ViewModel.IsAnalyzing)
                return;

            ViewModel.Result = Read(photo.FullPath);
            ViewModel.OnBarcodeScannedCommand.Execute(null);
        }

        /// <summary>The QR code in the picture at <paramref name="path"/>, or null.</summary>
        public static Result Read(string path)
        {
            using (var decoded = SKBitmap.Decode(path))
            {
                if (decoded == null)
                    return null;
                using (var bitmap = decoded.Copy(SKColorType.Rgba8888))
                {
                    var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                    var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { TryHarder = true, PossibleFormats = new[] { BarcodeFormat.QR_CODE } } };
                    return reader.Decode(source);
                }
            }
        }
    }
}
