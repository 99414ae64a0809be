/*
 * Captures answer sheets as full still photos from MediaPicker rather than a live preview, and
 * analyses each photo in memory. Capture is started by the page's Appearing event or by a change
 * to IsScanning or IsAnalyzing. It loops photo by photo through Analyze, which uses ZXing to
 * binarise the picture and read the QR code, and FindSquares to find the corner marks. The _shown
 * and _capturing fields are shared by these entry points, so only one capture loop runs and it
 * stops once the page is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CalreRel.Core.Models;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace CalreRel.Core.Omr.Views
{
    /// <summary>
    /// The answer-sheet camera view. While its page is shown and IsScanning and IsAnalyzing are on, it
    /// takes a picture, finds the sheet's four corner squares and its QR code, reports each square to
    /// FindingSquareResultCommand and, once all are found, sets Result and runs ScanResultCommand.
    /// </summary>
    public class ObnoLixOptikScannerView : View
    {
        public class ScanningOptions
        {
            public int DelayBetweenAnalyzingFrames { get; set; }
            public int DelayBetweenContinuousScans { get; set; }
        }

        /// <summary>
        /// Changing either flag calls Capture, so turning both on while the page is shown starts
        /// taking photos; propertyChanged fires only when the value actually changes.
        /// </summary>
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ObnoLixOptikScannerView), false, propertyChanged: Changed);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ObnoLixOptikScannerView), false, propertyChanged: Changed);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ObnoLixOptikScannerView), false);
        /// <summary>
        /// Two-way, so the bound view model receives the detected frame; it is written only after a
        /// complete detection.
        /// </summary>
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(OmrResult), typeof(ObnoLixOptikScannerView), null, BindingMode.TwoWay);
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ObnoLixOptikScannerView));
        public static readonly BindableProperty FindingSquareResultCommandProperty = BindableProperty.Create(nameof(FindingSquareResultCommand), typeof(ICommand), typeof(ObnoLixOptikScannerView));

        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
        public OmrResult Result { get => (OmrResult)GetValue(ResultProperty); set => SetValue(ResultProperty, value); }
        public ICommand ScanResultCommand { get => (ICommand)GetValue(ScanResultCommandProperty); set => SetValue(ScanResultCommandProperty, value); }
        public ICommand FindingSquareResultCommand { get => (ICommand)GetValue(FindingSquareResultCommandProperty); set => SetValue(FindingSquareResultCommandProperty, value); }

        public ScanningOptions Options { get; } = new ScanningOptions();

        private Page _page;
        /// <summary>
        /// _shown is true between the page's Appearing and Disappearing, or until a photo is
        /// cancelled; _capturing stops a second Capture call from starting a parallel loop.
        /// </summary>
        private bool _shown, _capturing;

        public void AutoFocus() { }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            FindPage();
        }

        /// <summary>Follows the page the view is on (its layout may reach the page only later).</summary>
        private void FindPage(object sender = null, System.ComponentModel.PropertyChangedEventArgs args = null)
        {
            if (args != null && args.PropertyName != nameof(Parent)) return;
            // Detach from the previous page first, so a view moved to another page no longer
            // reacts to the old one.
            if (_page != null) { _page.Appearing -= OnAppearing; _page.Disappearing -= OnDisappearing; }
            Element e = this;
            // Climb to the Page or to the topmost ancestor; the elements passed now have parents,
            // so their Parent watch is dropped.
            while (e.Parent != null && !(e is Page)) { e.PropertyChanged -= FindPage; e = e.Parent; }
            _page = e as Page;
            // If the top is not yet a Page, watch its Parent so the search runs again once it is
            // attached; removing the handler before adding it keeps a single subscription.
            if (_page != null) { _page.Appearing += OnAppearing; _page.Disappearing += OnDisappearing; }
            else { e.PropertyChanged -= FindPage; e.PropertyChanged += FindPage; }
        }

        private void OnAppearing(object sender, EventArgs e) { _shown = true; Capture(); }

        private void OnDisappearing(object sender, EventArgs e) { _shown = false; }

        private static void Changed(BindableObject b, object oldValue, object newValue) => ((ObnoLixOptikScannerView)b).Capture();

        /// <summary>Takes pictures until one holds a whole sheet; a cancelled picture stops until the page shows again.</summary>
        private async void Capture()
        {
            if (_capturing || !_shown || !IsScanning || !IsAnalyzing) return;
            _capturing = true;
            OmrResult result = null;
            try
            {
                while (result == null && _shown && IsScanning && IsAnalyzing)
                {
                    var photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions { Title = "optik formu çekin" });
                    // A null photo means the camera was dismissed; clearing _shown stops retrying
                    // until the page appears again.
                    if (photo == null) { _shown = false; break; }
                    using (var bitmap = SKBitmap.Decode(photo.FullPath))
                        result = bitmap == null ? null : Analyze(bitmap);
                    if (result == null) continue;
                    // Squares are reported even from a partial detection, so the page can show
                    // which corners were found.
                    foreach (var square in result.OpticalFormPoints)
                        FindingSquareResultCommand?.Execute(square);
                    if (!result.IsDetected) result = null;
                }
            }
            finally { _capturing = false; }
            // _capturing is already cleared here, so a command that turns the flags back on can
            // start a new loop; otherwise no further photo is taken until a flag changes or the
            // page appears again.
            if (result == null) return;
            Result = result;
            // Result is published before the command runs, and the command is skipped unless
            // CanExecute returns true.
            if (ScanResultCommand?.CanExecute(result) == true) ScanResultCommand.Execute(result);
        }

        /// <summary>
        /// Reads one picture: its black/white bits, the QR code and the four corner squares (the largest
        /// solid dark squares, ordered top-left, top-right, bottom-left, bottom-right). IsDetected when
        /// both the QR code and all four squares are found.
        /// </summary>
        public static OmrResult Analyze(SKBitmap bitmap)
        {
            int w = bitmap.Width, h = bitmap.Height;
            var gray = new byte[w * h];
            var pixels = bitmap.Pixels;
            // Row-major luma with BT.601 weights per thousand, e.g. pure red (255,0,0) gives
            // 255*299/1000 = 76.
            for (int i = 0; i < gray.Length; i++)
                gray[i] = (byte)((pixels[i].Red * 299 + pixels[i].Green * 587 + pixels[i].Blue * 114) / 1000);
            var source = new RGBLuminanceSource(gray, w, h, RGBLuminanceSource.BitmapFormat.Gray8);
            var bits = new HybridBinarizer(source).BlackMatrix;
            var result = new OmrResult { BitMatrix = bits };
            try
            {
                // The QR code is decoded from a second binarisation of the same gray source; a
                // ReaderException just leaves QrResult null, which alone rules out IsDetected.
                result.QrResult = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)),
                    new Dictionary<DecodeHintType, object> { { DecodeHintType.TRY_HARDER, true } });
            }
            catch (ReaderException) { }

            var squares = FindSquares(bits);
            // FindSquares returns at most four, so this needs four candidates; otherwise
            // OpticalFormPoints stays the empty default list.
            if (squares.Count == 4)
            {
                // Corners are chosen by diagonal: the smallest X+Y is top-left, the largest
                // bottom-right; the smallest Y-X is top-right, the largest bottom-left. E.g.
                // centres (100,100), (900,100), (100,1500), (900,1500) give X+Y of
                // 200/1000/1600/2400 and Y-X of 0/-800/1400/600.
                var topLeft = squares.OrderBy(s => s.X + s.Y).First();
                var bottomRight = squares.OrderBy(s => s.X + s.Y).Last();
                var topRight = squares.OrderBy(s => s.Y - s.X).First();
                var bottomLeft = squares.OrderBy(s => s.Y - s.X).Last();
                topLeft.Position = SquarePosition.TopLeft;
                topRight.Position = SquarePosition.TopRight;
                bottomLeft.Position = SquarePosition.BottomLeft;
                bottomRight.Position = SquarePosition.BottomRight;
                result.OpticalFormPoints = new List<Square> { topLeft, topRight, bottomLeft, bottomRight };
                // Square does not override equality, so Distinct counts objects; if one square
                // wins two corners in a skewed set, fewer than four remain and detection fails.
                result.IsDetected = result.QrResult != null && result.OpticalFormPoints.Distinct().Count() == 4;
            }
            return result;
        }

        /// <summary>The four largest connected dark areas that fill at least 85% of a square box.</summary>
        private static List<Square> FindSquares(BitMatrix bits)
        {
            // Size limits follow the smaller side: a 3000x4000 photo accepts boxes 30 to 600
            // pixels wide, and the lower limit is never below 6.
            int w = bits.Width, h = bits.Height, min = Math.Max(6, Math.Min(w, h) / 100), max = Math.Min(w, h) / 5;
            var seen = new bool[w * h];
            var found = new List<(Square Square, int Area)>();
            // An explicit stack rather than recursion, so a large dark area cannot overflow the
            // call stack.
            var stack = new Stack<int>();
            for (int start = 0; start < seen.Length; start++)
            {
                if (seen[start] || !bits[start % w, start / w]) continue;
                int area = 0, x0 = w, y0 = h, x1 = 0, y1 = 0;
                // Marking a pixel when it is pushed means each pixel enters the stack only once.
                seen[start] = true;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    int p = stack.Pop(), x = p % w, y = p / w;
                    area++;
                    x0 = Math.Min(x0, x); x1 = Math.Max(x1, x); y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
                    // Four-neighbour fill; -1 stands for a neighbour beyond the edge and is
                    // skipped.
                    foreach (var q in new[] { x > 0 ? p - 1 : -1, x < w - 1 ? p + 1 : -1, y > 0 ? p - w : -1, y < h - 1 ? p + w : -1 })
                        if (q >= 0 && !seen[q] && bits[q % w, q / w]) { seen[q] = true; stack.Push(q); }
                }
                int bw = x1 - x0 + 1, bh = y1 - y0 + 1;
                // Sides may differ by at most a quarter of the longer one, e.g. 80x100 passes (20
                // ≤ 25) and 70x100 fails (30 > 25).
                if (bw < min || bh < min || bw > max || bh > max || Math.Abs(bw - bh) > Math.Max(bw, bh) / 4) continue;
                // A 100x100 box needs at least 8500 black pixels, which rejects outlines and
                // rings.
                if (area < 0.85 * bw * bh) continue;
                found.Add((new Square { X = x0 + bw / 2, Y = y0 + bh / 2, Width = bw, Height = bh }, area));
            }
            // The four largest by pixel count win, so when there are more candidates the smaller
            // marks are dropped.
            return found.OrderByDescending(f => f.Area).Take(4).Select(f => f.Square).ToList();
        }
    }
}
