using System.IO;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Common;

namespace CalreRel.Core
{
    public static class BitMatrixImage
    {
        /// <summary>
        /// A black-and-white picture of the matrix (set bits black), for showing a scanned answer
        /// row next to its question.
        /// </summary>
        public static ImageSource GetImageSource(this BitMatrix matrix)
        {
            using (var bitmap = new SKBitmap(matrix.Width, matrix.Height))
            {
                for (var y = 0; y < matrix.Height; y++)
                    for (var x = 0; x < matrix.Width; x++)
                        bitmap.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
                var png = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
                return ImageSource.FromStream(() => new MemoryStream(png));
            }
        }
    }
}
