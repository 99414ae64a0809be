/*
 * Groups the app's fixed identity, web endpoints, push notification id, Apple sign-in callback and
 * feature switches so other code reads them from one place.
 */
namespace CalreRel.Core
{
    public static class Constants
    {
        public static class SocailAuthProviders
        {
            /// <summary>
            /// Common prefix of the external login system names; each of the three names below
            /// begins with it.
            /// </summary>
            public const string B = "ExternalAuth.";
            public static string FacebookSystemName = "ExternalAuth.Facebook";
            public static string GoogleSystemName = "ExternalAuth.Google";
            public static string AppleSystemName = "ExternalAuth.Apple";
        }

        public const string AppName = "Demo Publishing";

        public const string PackageName = "com.example.learningapp";

        public const string BaseWeb = "https://portal.example";

        /// <summary>
        /// Built at type initialization from BaseWeb, so the API root and both legal pages follow
        /// BaseWeb when it is edited.
        /// </summary>
        public static string BaseUrl = $"{BaseWeb}/api";

        public static string KVKKPage = $"{BaseWeb}/pages/kvkk-bilgilendirme-metni";

        public static string ExplicitConsentPage = $"{BaseWeb}/pages/acik-riza-metni";

        public static string ContentUrl = "https://content.example";

        public const string OneSignalAppId = "YOUR_ONESIGNAL_APP_ID";

        public const string AppleCallbackUriScheme = "com.example.learningapp.signin";

        /// <summary>
        /// The callback scheme followed by a colon and two slashes.
        /// </summary>
        public const string AppleCallbackUri = "com.example.learningapp.signin://";

        public const bool IsStandardApp = false;

        // The home page's QR and optical-form buttons stay in its body, not in the toolbar.
        public const bool ShowOptikQrOnToolBar = false;
    }
}
