// Stand-in for Sign in with Apple on Android: Apple's sign-in page, opened in a browser, which cannot
// be had here. It asks on the phone for the Apple ID to sign in with (PhoneHooks.Ask: its e-mail,
// then its name; an empty answer cancels) and sends the browser back to the app's callback address
// with the account (user, email, name and a new id_token), or with error=user_cancelled_authorize.
// Called by the Android part's AppleSignInService (002_CalreRelDroid), which the login page's
// "Apple ile Bağlan" calls (LoginViewModel.LoginAppleAsync, then AccountService.RegisterAppleUser).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SignInWithApple
{
    /// <summary>The phone's side: the phone (stubs/Device) answers the sign-in's questions.</summary>
    public static class PhoneHooks
    {
        /// <summary>Asked with a question; answers the line typed on the phone, or null/empty to cancel. Unset: every sign-in is cancelled.</summary>
        public static Func<string, Task<string>> Ask { get; set; }
    }

    public static class AppleIdPage
    {
        /// <summary>Signs in on the page and answers the address the browser is sent back to: <paramref name="redirectUri"/> with the result as its query.</summary>
        public static async Task<string> AuthorizeAsync(string redirectUri)
        {
            string email = PhoneHooks.Ask == null ? null : (await PhoneHooks.Ask("Apple Kimliği: e-posta adresi"))?.Trim();
            string name = string.IsNullOrEmpty(email) ? null : (await PhoneHooks.Ask("Apple Kimliği: ad soyad"))?.Trim();
            if (string.IsNullOrEmpty(name))
                return redirectUri + "?error=user_cancelled_authorize";
            // The user id stays the same for the same Apple ID, as Apple's does.
            string user = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))).Substring(0, 32).ToLowerInvariant();
            return redirectUri + "?user=" + user + "&email=" + Uri.EscapeDataString(email) + "&name=" + Uri.EscapeDataString(name)
                + "&id_token=" + Convert.ToHexString(Guid.NewGuid().ToByteArray());
        }
    }
}
