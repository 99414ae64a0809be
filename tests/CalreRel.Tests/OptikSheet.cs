using System.IO;
using SkiaSharp;
using ZXing;
using ZXing.QrCode;

namespace CalreRel.Tests
{
    /// <summary>
    /// Draws an answer sheet as the seed's optical form 101 lays it out (sheet units 400 x 560 between
    /// the four corner squares' centres; answer block at 40,160 sized 100 x 250 with 10 rows of 5
    /// options) at 3 pixels a unit: the QR code at the top, one row of bubbles per question, the
    /// options of marks[i] filled for question i + 1 ("" leaves a row empty, "AB" marks two).
    /// </summary>
    public static class OptikSheet
    {
        const int Scale = 3, Margin = 60;

        public static string Write(string path, string qr, params string[] marks)
        {
            using var bitmap = new SKBitmap(400 * Scale + 2 * Margin, 560 * Scale + 2 * Margin);
            using var canvas = new SKCanvas(bitmap);
            using var black = new SKPaint { Color = SKColors.Black, IsAntialias = true };
            using var line = new SKPaint { Color = SKColors.Black, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = Scale };
            float X(double u) => (float)(Margin + u * Scale);
            float Y(double u) => (float)(Margin + u * Scale);
            canvas.Clear(SKColors.White);
            foreach (var (cx, cy) in new[] { (0, 0), (400, 0), (0, 560), (400, 560) })
                canvas.DrawRect(X(cx - 15), Y(cy - 15), 30 * Scale, 30 * Scale, black);
            var code = new QRCodeWriter().encode(qr, BarcodeFormat.QR_CODE, 60 * Scale, 60 * Scale);
            for (int y = 0; y < code.Height; y++)
                for (int x = 0; x < code.Width; x++)
                    if (code[x, y]) canvas.DrawRect(X(220) + x, Y(30) + y, 1, 1, black);
            for (int row = 0; row < 10; row++)
                for (int option = 0; option < 5; option++)
                {
                    float cx = X(40 + option * 20 + 10), cy = Y(160 + row * 25 + 12.5), r = 7 * Scale;
                    bool marked = row < marks.Length && marks[row].Contains("ABCDE"[option]);
                    canvas.DrawCircle(cx, cy, r, marked ? black : line);
                }
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }
    }
}
