// Stand-in for SkiaSharp.Views.Forms (not served by any registry here): the canvas view the drawing
// pages use. InvalidateSurface draws into a real SkiaSharp surface of the view's size and keeps the
// result; the phone delivers touches through SendTouch.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public bool EnableTouchEvents
        {
            get => (bool)GetValue(EnableTouchEventsProperty);
            set => SetValue(EnableTouchEventsProperty, value);
        }

        /// <summary>Pixel size of the last drawn surface.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>What the last paint drew (for the phone's screen or a test to look at).</summary>
        public SKImage LastSnapshot { get; private set; }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public event EventHandler<SKTouchEventArgs> Touch;

        /// <summary>Redraws now: the size is the laid-out size, else the requested size, else a 360x640 phone screen.</summary>
        public void InvalidateSurface()
        {
            int w = (int)(Width > 0 ? Width : WidthRequest > 0 ? WidthRequest : 360);
            int h = (int)(Height > 0 ? Height : HeightRequest > 0 ? HeightRequest : 640);
            var info = new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(w, h);
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface));
                surface.Canvas.Flush();
                LastSnapshot?.Dispose();
                LastSnapshot = surface.Snapshot();
            }
        }

        /// <summary>Phone hook: a finger or pointer event on this view. Raised only while the view is
        /// enabled and EnableTouchEvents is on; returns whether the handler marked it handled.</summary>
        public bool SendTouch(SKTouchEventArgs e)
        {
            if (!EnableTouchEvents || !IsEnabled) return false;
            Touch?.Invoke(this, e);
            return e.Handled;
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface) { Surface = surface; }
        public SKSurface Surface { get; }
    }

    public enum SKTouchAction { Entered, Pressed, Moved, Released, Cancelled, Exited }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id; ActionType = type; Location = location; InContact = inContact;
        }
        public long Id { get; }
        public SKTouchAction ActionType { get; }
        public SKPoint Location { get; }
        public bool InContact { get; }
        public bool Handled { get; set; }
    }

    public static class Extensions
    {
        public static Color ToFormsColor(this SKColor color) =>
            Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);

        public static SKColor ToSKColor(this Color color) =>
            new SKColor(B(color.R), B(color.G), B(color.B), B(color.A));

        static byte B(double c) => (byte)Math.Round(Math.Clamp(c, 0, 1) * 255);
    }
}
