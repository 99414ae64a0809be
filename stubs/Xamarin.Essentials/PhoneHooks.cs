// Stand-in for Xamarin.Essentials (the served package is only a reference build whose every call
// throws here): the phone's side. The phone (stubs/Device) and tests set the app's data folder, switch
// the network, see what the app opened or shared, and answer the file picker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class PhoneHooks
    {
        private static string _dataDirectory;
        private static readonly List<string> OpenedList = new List<string>();

        /// <summary>
        /// The phone's app-data folder (FileSystem.AppDataDirectory; preferences.json lives there).
        /// Default: $CALREREL_PHONE_DIR, else "calrerel-phone" under the temp folder.
        /// </summary>
        public static string DataDirectory
        {
            get => _dataDirectory ??= Environment.GetEnvironmentVariable("CALREREL_PHONE_DIR") is string dir && dir.Length > 0
                ? dir : Path.Combine(Path.GetTempPath(), "calrerel-phone");
            set => _dataDirectory = value;
        }

        /// <summary>The phone's network state; changing it raises Connectivity.ConnectivityChanged.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => Connectivity.NetworkAccess;
            set => Connectivity.SetNetworkAccess(value);
        }

        /// <summary>
        /// Asked by FilePicker.PickAsync with the picker's title; answers the path of an existing file,
        /// or null when the user cancels. Unset: every pick is cancelled.
        /// </summary>
        public static Func<string, Task<string>> PickFile { get; set; }

        /// <summary>Raised with a line such as "browser: URL", "launcher: tel:123", "open file: PATH", "share: TITLE: TEXT".</summary>
        public static event Action<string> Opened;

        /// <summary>Everything opened or shared so far, in order.</summary>
        public static IReadOnlyList<string> OpenedItems { get { lock (OpenedList) return OpenedList.ToArray(); } }

        internal static Task Open(string what)
        {
            lock (OpenedList) OpenedList.Add(what);
            Opened?.Invoke(what);
            return Task.CompletedTask;
        }
    }
}
