/*
 * Reports errors to the server. Log joins the exception text, caller location, device details and
 * app version into one message and posts it to the error log endpoint. It sends nothing without
 * internet access. The extension lets a caught exception report itself the same way, and Instance
 * exposes the MvvmCross logger named "CalreRel".
 */
using System;
using Xamarin.Essentials;
using Flurl;
using Flurl.Http;
using MvvmCross.Logging;
using MvvmCross;
using System.Runtime.CompilerServices;

using static CalreRel.Core.Helpers.CommonExtensions;

namespace CalreRel.Core
{
    public static class Logs
    {
        /// <summary>
        /// This is async void, so callers cannot await it or see failures, and the empty catch
        /// swallows every error, network ones included.
        /// </summary>
        public static async void Log(Exception exception = null, string message = null, [CallerFilePath] string callerFile = "", [CallerMemberName] string callerMetod = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            try
            {
                if (Connectivity.NetworkAccess is not NetworkAccess.Internet)
                {
                    return;
                }

                // The parts are joined with no separator: "Save failed" plus "Timeout" gives "Save
                // failedTimeout", and a null part adds nothing.
                string msaj = message + exception?.Message;

                msaj += $"\n-- ( {callerFile} - {callerMetod} - satır : {callerLineNumber} )";

                msaj += $"\nTelefon : {DeviceInfo.Manufacturer} - {DeviceInfo.Model} - OS : {DeviceInfo.Platform}  - OSV : {DeviceInfo.VersionString}";
                msaj += "\nUygulama V - " + VersionTracking.CurrentVersion;

                await (Constants.BaseUrl + "/log").AppendPathSegment("errorlog").SetToken()
                .SetQueryParams(new { msg = msaj }, NullValueHandling.Remove).PostAsync();
            }
            catch
            {
            }
        }

        public static IMvxLog Instance { get;} = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("CalreRel");
    }

    /// <summary>
    /// ex.Log(): the same report as Logs.Log(ex), from where the exception was caught.
    /// </summary>
    public static class ExceptionLogExtensions
    {
        public static void Log(this Exception exception, [CallerFilePath] string callerFile = "", [CallerMemberName] string callerMetod = "", [CallerLineNumber] int callerLineNumber = 0) =>
            Logs.Log(exception, null, callerFile, callerMetod, callerLineNumber);
    }
}
