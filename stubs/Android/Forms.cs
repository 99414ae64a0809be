// Stand-in for Xamarin.Forms.Platform.Android's Forms class (Forms.Init, Forms.Context): Init installs
// Xamarin.Forms' platform services for a screenless phone (main thread, timers, ticker, named sizes,
// system styles, device info, isolated storage). Hooks for the phone program and tests: MainThread,
// WaitIdle, OpenedUris.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of an element type; Forms.Init registers every one in the loaded assemblies.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly Lazy<MainThread> s_main = new Lazy<MainThread>(() => new MainThread());
        static readonly List<Uri> s_opened = new List<Uri>();

        /// <summary>The phone's main thread (started on first use). Activities run on it.</summary>
        public static MainThread MainThread => s_main.Value;

        /// <summary>The activity given to Init.</summary>
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>Addresses the app asked the phone to open (Device.OpenUri), oldest first.</summary>
        public static IReadOnlyList<Uri> OpenedUris { get { lock (s_opened) return s_opened.ToArray(); } }

        /// <summary>Same as MainThread.WaitIdle: true once the app has settled, false if max passed first.</summary>
        public static bool WaitIdle(TimeSpan max, TimeSpan? quiet = null) => MainThread.WaitIdle(max, quiet);

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo(activity.Resources.DisplayMetrics);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Color.SetAccent(Color.FromRgb(0x3F, 0x51, 0xB5));
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            // As on Android: the renderers named by [assembly: ExportRenderer] attributes.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        sealed class PhonePlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainThread.IsCurrent;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

            // Running timers are kept here, so that none is collected while it still runs.
            static readonly HashSet<Timer> s_timers = new HashSet<Timer>();

            /// <summary>Each tick runs the callback on the main thread; the next tick is due an interval after it returned true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                bool ticking = false;   // a clock faster than the quiet time: its further ticks are not work (MainThread.PostTick)
                Action tick = () =>
                {
                    bool again = false;
                    try { again = callback(); }
                    finally
                    {
                        if (again) { ticking = interval.TotalMilliseconds < 300; timer.Change(interval, Timeout.InfiniteTimeSpan); }
                        else { lock (s_timers) s_timers.Remove(timer); timer.Dispose(); }
                    }
                };
                timer = new Timer(_ => { if (ticking) MainThread.PostTick(tick); else MainThread.Post(tick); }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                lock (s_timers) s_timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) =>
                string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            // Sizes of Android's type scale, in dp.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
                NamedSize.Subtitle => 16, _ => 14,
            };

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                if (uri.IsFile) return File.OpenRead(uri.LocalPath);
                using var client = new HttpClient();
                var bytes = await client.GetByteArrayAsync(uri, cancellationToken);
                return new MemoryStream(bytes);
            }

            public IIsolatedStorageFile GetUserStoreForApplication() =>
                new PhoneStorage(Path.Combine(Android.OS.Environment.PhoneDirectory, "files"));

            public void OpenUriAction(Uri uri) { lock (s_opened) s_opened.Add(uri); }

            public void QuitApplication() => (Context as Activity)?.Finish();

            // Nothing is drawn: a native view asks for what it is offered, within a plain default.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
        }

        /// <summary>The animation clock: while animations run, a tick is posted to the main thread every 16 ms.</summary>
        sealed class PhoneTicker : Ticker
        {
            Timer _timer;
            int _pending;

            protected override void EnableTimer()
            {
                _timer ??= new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref _pending, 1) == 1) return;
                    MainThread.Post(() => { _pending = 0; SendSignals(); });
                }, null, 0, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        sealed class PhoneDeviceInfo : DeviceInfo
        {
            readonly Android.Util.DisplayMetrics _m;
            public PhoneDeviceInfo(Android.Util.DisplayMetrics metrics) { _m = metrics; CurrentOrientation = DeviceOrientation.Portrait; }
            public override Size PixelScreenSize => new Size(_m.WidthPixels, _m.HeightPixels);
            public override Size ScaledScreenSize => new Size(_m.WidthPixels / _m.Density, _m.HeightPixels / _m.Density);
            public override double ScalingFactor => _m.Density;
        }

        /// <summary>The system text styles (Device.Styles) that XAML may name.</summary>
        sealed class PhoneSystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                Style Text(double size, bool bold = false)
                {
                    var style = new Style(typeof(Label));
                    style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                    if (bold) style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                    return style;
                }
                return new ResourceDictionary
                {
                    [Device.Styles.TitleStyleKey] = Text(24, true),
                    [Device.Styles.SubtitleStyleKey] = Text(16),
                    [Device.Styles.BodyStyleKey] = Text(14),
                    [Device.Styles.CaptionStyleKey] = Text(12),
                    [Device.Styles.ListItemTextStyleKey] = Text(16),
                    [Device.Styles.ListItemDetailTextStyleKey] = Text(14),
                };
            }
        }

        sealed class PhoneStorage : IIsolatedStorageFile
        {
            readonly string _root;
            public PhoneStorage(string root) { _root = root; Directory.CreateDirectory(root); }
            string Full(string path) => Path.Combine(_root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
