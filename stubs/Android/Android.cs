// Stand-in for Mono.Android (Android and Java types) as 002_CalreRelDroid uses them, on a screenless
// phone: views and drawables hold their state; the phone's storage is a folder (CALREREL_PHONE_DIR,
// else a temp folder); DownloadManager really downloads into it; Activity runs its lifecycle on the
// main thread. Hook for the phone program: Activity.Launch<T>().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>No resources are packaged on this phone, so there are no ids to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    /// <summary>Saved state handed to OnCreate.</summary>
    public class Bundle
    {
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>The phone's data folder: CALREREL_PHONE_DIR, else a folder under the temp folder.</summary>
        public static string PhoneDirectory
        {
            get
            {
                var dir = System.Environment.GetEnvironmentVariable("CALREREL_PHONE_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "calrerel-phone");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir);
            }
        }

        /// <summary>The shared storage ("sdcard"), a folder under the phone's data folder.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var path = Path.Combine(PhoneDirectory, "sdcard");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}

namespace Java.Util
{
    public class Locale
    {
        public Locale(string language, string country = "") { Language = language ?? ""; Country = country ?? ""; }

        public string Language { get; }
        public string Country { get; }

        /// <summary>The phone's locale: the process culture (tr-TR gives tr_TR).</summary>
        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                string country = "";
                if (!culture.IsNeutralCulture && culture.Name.Length > 0)
                {
                    try { country = new RegionInfo(culture.Name).TwoLetterISORegionName; } catch (ArgumentException) { }
                }
                return new Locale(culture.Name.Length == 0 ? "" : culture.TwoLetterISOLanguageName, country);
            }
        }

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;
        Uri(string text) { _text = text; }
        /// <summary>
        /// A null string gives a Uri with empty text in this stub, unlike Android, whose Uri.Parse
        /// throws on null.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? "");
        public override string ToString() => _text;
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// These are fixed values for a 1080 by 1920 screen at density 2. On Android they come from
        /// the device's display, so the pixel sizes that ApplyDimension gives here can differ from
        /// a real phone's.
        /// </summary>
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            _ => value,
        };
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string DownloadService = "download";

        public virtual Resources Resources { get; } = new Resources();

        /// <summary>The phone's system services; only the download service is there.</summary>
        public virtual object GetSystemService(string name) =>
            name == DownloadService ? Android.App.DownloadManager.Service : null;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a = 255) { R = r; G = g; B = b; A = a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }

    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public Android.Graphics.Color Color { get; private set; }
        public int StrokeWidth { get; private set; }
        public Android.Graphics.Color StrokeColor { get; private set; }
        public float CornerRadius { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetColor(Android.Graphics.Color color) => Color = color;
        public void SetStroke(int width, Android.Graphics.Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetCornerRadius(float radius) => CornerRadius = radius;
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80,
    }

    [Flags]
    public enum WindowManagerFlags { Fullscreen = 0x400 }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        /// <summary>
        /// Only the flag is recorded; no status bar is hidden or shown, as Android does when
        /// Fullscreen is set or cleared.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public class View
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Drawable Background { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetBackground(Drawable background) => Background = background;
        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Gravity = GravityFlags.Center; }
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool LoadWithOverviewMode { get; set; }
    }

    public interface ICustomViewCallback
    {
        void OnCustomViewHidden();
    }

    public class WebChromeClient
    {
        /// <summary>The page asks to show <paramref name="view"/> full screen (e.g. a video).</summary>
        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }

        /// <summary>The page leaves full screen.</summary>
        public virtual void OnHideCustomView() { }
    }

    /// <summary>Nothing is rendered: the view keeps its history of loaded addresses and its cache state.</summary>
    public class WebView : View
    {
        readonly List<string> _history = new List<string>();
        int _index = -1;

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url => _index >= 0 ? _history[_index] : null;
        public int ReloadCount { get; private set; }
        public int CacheClearCount { get; private set; }

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void LoadUrl(string url)
        {
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            _index = _history.Count - 1;
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) =>
            LoadUrl(historyUrl ?? baseUrl ?? "about:blank");

        /// <summary>
        /// Reload and ClearCache only count their calls here; Android fetches the page again and
        /// empties its cache.
        /// </summary>
        public void Reload() => ReloadCount++;
        public void ClearCache(bool includeDiskFiles) => CacheClearCount++;
        public bool CanGoBack() => _index > 0;
        public void GoBack() { if (CanGoBack()) _index--; }
    }
}

namespace Android.App
{
    public enum DownloadVisibility { Visible = 0, VisibleNotifyCompleted = 1, Hidden = 2, VisibleNotifyOnlyCompletion = 3 }

    [Flags]
    public enum DownloadStatus { Pending = 1, Running = 2, Paused = 4, Successful = 8, Failed = 16 }

    /// <summary>
    /// The system download service: Enqueue returns at once and the file is fetched in the
    /// background into the shared storage, where the request said.
    /// </summary>
    public class DownloadManager
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly List<Request> _requests = new List<Request>();

        internal static DownloadManager Service { get; } = new DownloadManager();

        /// <summary>Every request enqueued so far, oldest first.</summary>
        public IReadOnlyList<Request> Requests { get { lock (_requests) return _requests.ToArray(); } }

        public long Enqueue(Request request)
        {
            lock (_requests)
            {
                _requests.Add(request);
                request.Id = _requests.Count;
            }
            var work = Xamarin.Forms.Forms.MainThread.BeginWork();
            request.Completion = Task.Run(async () =>
            {
                using (work) await request.RunAsync(s_http);
            });
            return request.Id;
        }

        public class Request
        {
            /// <summary>
            /// This stub accepts any URI and later copies file URIs from disk, whereas Android's
            /// Request constructor throws for schemes other than HTTP and HTTPS.
            /// </summary>
            public Request(Android.Net.Uri uri) { Uri = uri; }

            public Android.Net.Uri Uri { get; }
            public long Id { get; internal set; }
            public string DestinationPath { get; private set; }
            public DownloadVisibility NotificationVisibility { get; private set; }
            public bool ScannedByMediaScanner { get; private set; }
            public DownloadStatus Status { get; private set; } = DownloadStatus.Pending;
            public Task Completion { get; internal set; } = Task.CompletedTask;

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                DestinationPath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, dirType, subPath);
                return this;
            }

            /// <summary>
            /// This only records the request; no media scanner runs after the download, unlike
            /// Android, which then indexes the file.
            /// </summary>
            public void AllowScanningByMediaScanner() => ScannedByMediaScanner = true;

            public Request SetNotificationVisibility(DownloadVisibility visibility)
            {
                NotificationVisibility = visibility;
                return this;
            }

            internal async Task RunAsync(HttpClient http)
            {
                Status = DownloadStatus.Running;
                try
                {
                    // Without a set destination, this stub saves into the shared Download folder
                    // under the URI's file name; Android instead keeps such a file in its own
                    // download cache.
                    var path = DestinationPath ?? Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                        Android.OS.Environment.DirectoryDownloads, Path.GetFileName(new System.Uri(Uri.ToString()).LocalPath));
                    DestinationPath = path;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    var source = new System.Uri(Uri.ToString());
                    var bytes = source.IsFile ? await File.ReadAllBytesAsync(source.LocalPath) : await http.GetByteArrayAsync(source);
                    await File.WriteAllBytesAsync(path, bytes);
                    Status = DownloadStatus.Successful;
                }
                catch (Exception)
                {
                    // As on a phone, a failed download is only shown in the system's notification.
                    Status = DownloadStatus.Failed;
                }
            }
        }
    }

    /// <summary>
    /// An activity; the phone creates it and runs OnCreate, OnStart and OnResume on the main thread.
    /// </summary>
    public class Activity : Context
    {
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Starts an activity as Android would on launch: creates it on the main thread and runs
        /// OnCreate, OnStart and OnResume there; completes with the running activity.
        /// </summary>
        public static Task<T> Launch<T>(Android.OS.Bundle savedInstanceState = null) where T : Activity, new() =>
            Xamarin.Forms.Forms.MainThread.InvokeAsync(() =>
            {
                var activity = new T();
                activity.OnCreate(savedInstanceState);
                activity.OnStart();
                activity.OnResume();
                return activity;
            });

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        /// <summary>The back key (the phone program calls it on the main thread). By default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>Closes the activity: OnPause, OnStop and OnDestroy follow on the main thread.</summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Xamarin.Forms.Forms.MainThread.Post(() =>
            {
                OnPause();
                OnStop();
                OnDestroy();
                IsDestroyed = true;
            });
        }
    }
}
