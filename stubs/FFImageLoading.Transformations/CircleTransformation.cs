// Stand-in for FFImageLoading.Transformations (not served by any registry here): the circle crop
// that CachedImage elements list in XAML, done with SkiaSharp.
using System;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        /// <summary>Crops the centre square of the source and clears everything outside its circle.</summary>
        public SKBitmap Transform(SKBitmap source)
        {
            int size = Math.Min(source.Width, source.Height);
            var result = new SKBitmap(size, size, SKColorType.Rgba8888, SKAlphaType.Premul);
            using (var canvas = new SKCanvas(result))
            using (var path = new SKPath())
            {
                canvas.Clear(SKColors.Transparent);
                path.AddCircle(size / 2f, size / 2f, size / 2f);
                canvas.ClipPath(path, antialias: true);
                canvas.DrawBitmap(source, (size - source.Width) / 2f, (size - source.Height) / 2f);
            }
            return result;
        }
    }
}
