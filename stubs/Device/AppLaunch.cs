// The phone program (stubs/Device), not a stand-in: how this app is started on the phone. The API
// address comes from CALREREL_API_URL (default: the API stand-in's http://127.0.0.1:5080/api), the
// phone's data folder from CALREREL_PHONE_DIR; then the app's own main activity is launched.
using System;
using System.IO;
using System.Threading.Tasks;
using CalreRel.Core;
using CalreRel.Droid;

namespace CalreRel.Device
{
    public sealed partial class Phone
    {
        public const string DefaultApiUrl = "http://127.0.0.1:5080/api";

        /// <summary>
        /// Starts the app against the API at <paramref name="apiBaseUrl"/> (the address the app's calls
        /// start with, ending in /api; default $CALREREL_API_URL, else DefaultApiUrl), keeping its files in
        /// <paramref name="dataDir"/> (default $CALREREL_PHONE_DIR, else calrerel-phone in the temp folder).
        /// </summary>
        public static Task<Phone> Start(string apiBaseUrl = null, string dataDir = null)
        {
            apiBaseUrl = FirstSet(apiBaseUrl, Environment.GetEnvironmentVariable("CALREREL_API_URL"), DefaultApiUrl).TrimEnd('/');
            dataDir = FirstSet(dataDir, Environment.GetEnvironmentVariable("CALREREL_PHONE_DIR"), Path.Combine(Path.GetTempPath(), "calrerel-phone"));
            return Start<FormsApplicationActivity>(dataDir, () => PointAt(apiBaseUrl));
        }

        /// <summary>Points the app's addresses at the given API: BaseUrl, and the web pages named after the site's address.</summary>
        static string s_kvkk, s_consent;   // the app's own addresses, as built from BaseWeb

        static void PointAt(string api)
        {
            var web = api.EndsWith("/api", StringComparison.OrdinalIgnoreCase) ? api.Substring(0, api.Length - 4) : api;
            string Move(string address) =>
                address != null && address.StartsWith(Constants.BaseWeb, StringComparison.Ordinal) ? web + address.Substring(Constants.BaseWeb.Length) : address;
            s_kvkk ??= Constants.KVKKPage;
            s_consent ??= Constants.ExplicitConsentPage;
            Constants.KVKKPage = Move(s_kvkk);
            Constants.ExplicitConsentPage = Move(s_consent);
            Constants.BaseUrl = api;
            // The other hosts the code names, as the server stand-in serves them.
            FFImageLoading.ImageService.MapUrl = url => url != null && url.StartsWith("https://content.example", StringComparison.Ordinal) ? web + "/content" + url.Substring(23) : url;
            Constants.ContentUrl = web + "/content";
        }

        static string FirstSet(params string[] values)
        {
            foreach (var value in values) if (!string.IsNullOrWhiteSpace(value)) return value.Trim();
            return null;
        }
    }
}
