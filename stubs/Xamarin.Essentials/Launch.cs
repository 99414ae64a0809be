// Stand-in for Xamarin.Essentials (the served package is only a reference build whose every call
// throws here): opening pages, links and files, sharing, and picking a file. What the app opens or
// shares is recorded in PhoneHooks.OpenedItems and shown by the phone; the phone answers the picker.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred }

    public enum BrowserTitleMode { Default, Hide }

    [Flags]
    public enum BrowserLaunchFlags { None = 0, LaunchAdjacent = 1 }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public BrowserLaunchFlags Flags { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => PhoneHooks.Open("browser: " + uri);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(uri);

        public static Task OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(uri);
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) => PhoneHooks.Open("launcher: " + uri.OriginalString);

        public static Task OpenAsync(OpenFileRequest request) => PhoneHooks.Open("open file: " + request.File.FullPath);
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) =>
            PhoneHooks.Open($"share: {request.Title}: {string.Join(" ", new[] { request.Text, request.Uri }).Trim()}");
    }

    /// <summary>A file on the phone, named by its full path.</summary>
    public class FileBase
    {
        public FileBase(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath) { }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>Asks the phone (PhoneHooks.PickFile) for a file; null when cancelled.</summary>
        public static async Task<FileResult> PickAsync(PickOptions options = null)
        {
            var path = PhoneHooks.PickFile == null ? null : await PhoneHooks.PickFile(options?.PickerTitle);
            if (string.IsNullOrEmpty(path)) return null;
            if (!File.Exists(path)) throw new FileNotFoundException("No such file on the phone", path);
            return new FileResult(Path.GetFullPath(path));
        }
    }
}
