using System;
using Xamarin.Forms;

namespace CalreRel.Core.VideoLibrary
{
    /// <summary>
    /// The video view of the solution and lesson pages: holds its source and play state and
    /// raises the events the pages handle; a platform renderer draws the picture and raises them.
    /// </summary>
    public class VideoPlayer : View, IVideoPlayerController
    {
        public class PlayErrorEventArgs : EventArgs
        {
            public PlayErrorEventArgs(string message) => Message = message;

            public string Message { get; }
        }

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null,
                propertyChanged: (b, o, n) => { if (((VideoPlayer)b).AutoPlay && n != null) ((VideoPlayer)b).Play(); });

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        public event EventHandler PlayCompletion;
        public event EventHandler<PlayErrorEventArgs> PlayError;
        public event EventHandler ToFullScreen;
        public event EventHandler ExitFullScreen;

        [TypeConverter(typeof(VideoSourceConverter))]
        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public VideoStatus Status { get; set; }

        public TimeSpan Duration { get; set; }

        public void Play() => Status = VideoStatus.Playing;

        public void Stop() => Status = VideoStatus.NotReady;

    }
}
