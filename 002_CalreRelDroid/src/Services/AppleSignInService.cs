using System;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core;
using CalreRel.Core.AppleSignIn;
using CalreRel.Core.Services;
using SignInWithApple;

namespace CalreRel.Droid.Services
{
    /// <summary>
    /// Sign in with Apple on Android: Apple's sign-in page sends the browser back to the app's
    /// callback address (Constants.AppleCallbackUri), whose query Callback reads into the account.
    /// A cancelled or failed sign-in gives an account with no e-mail and no user id.
    /// </summary>
    public class AppleSignInService : IAppleSignInService
    {
        private TaskCompletionSource<AppleAccount> _signIn;

        public async Task<AppleAccount> SignInAsync()
        {
            _signIn = new TaskCompletionSource<AppleAccount>();
            var redirect = await AppleIdPage.AuthorizeAsync(Constants.AppleCallbackUri);
            if (!Callback(redirect))
                return new AppleAccount();
            return await _signIn.Task;
        }

        public bool Callback(string url)
        {
            if (_signIn == null || url == null || !url.StartsWith(Constants.AppleCallbackUri, StringComparison.OrdinalIgnoreCase))
                return false;

            var query = url.Substring(url.IndexOf('?') + 1).Split('&').Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            string Value(string key) => query.TryGetValue(key, out var value) ? value : null;

            _signIn.TrySetResult(Value("error") != null ? new AppleAccount() : new AppleAccount
            {
                UserId = Value("user"),
                Email = Value("email"),
                Name = Value("name"),
                AccessToken = Value("id_token")
            });
            return true;
        }
    }
}
