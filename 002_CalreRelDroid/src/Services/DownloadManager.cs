/*
 * Hands a URI to Android's system download service, which saves the file into the public Downloads
 * folder and shows a notification when finished.
 */
using Android.App;
using Android.OS;
using CalreRel.Core.Services;

namespace CalreRel.Droid.Services
{
    public class DownloadManager : IDownloadManager
    {
        public void Download(string uri,string filename)
        {
            {
                var request = new Android.App.DownloadManager.Request(Android.Net.Uri.Parse(uri));
                request.SetDestinationInExternalPublicDir(Environment.DirectoryDownloads, filename);
                request.AllowScanningByMediaScanner();
                request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                Android.App.DownloadManager dm = (Android.App.DownloadManager)Xamarin.Forms.Forms.Context.GetSystemService(Android.Content.Context.DownloadService);
                // Enqueue returns at once while the system performs the transfer, so Download
                // neither waits for completion nor reports failure.
                dm.Enqueue(request);
            }
        }
        public static void Init() { }
    }
}
