// Stand-in for Plugin.GoogleClient (not served by any registry here): Google sign-in, asking on the
// phone for the account to sign in with (PhoneHooks.Ask: its e-mail, then its name; an empty answer
// cancels). The signed-in account is reported through OnLogin and the returned result, with a new
// token in AccessToken; a cancel reports Canceled and signs in no one. GoogleUser is also the profile
// the app reads from its server. Called by the login page's "Google ile Bağlan"
// (LoginViewModel.LoginGoogleAsync, then AccountService.RegisterGoogleUser).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient.Shared
{
    public class GoogleUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public Uri Picture { get; set; }
    }

    public enum GoogleActionStatus { Canceled, Unauthorized, Completed, Error }

    public class GoogleClientResultEventArgs<T> : EventArgs
    {
        public GoogleClientResultEventArgs(T data, GoogleActionStatus status) { Data = data; Status = status; }
        public T Data { get; }
        public GoogleActionStatus Status { get; }
    }

    public class GoogleClientBaseException : Exception
    {
        public GoogleClientBaseException(string message = null) : base(message) { }
    }

    public class GoogleClientSignInNetworkErrorException : GoogleClientBaseException { }
    public class GoogleClientSignInCanceledErrorException : GoogleClientBaseException { }
    public class GoogleClientSignInInvalidAccountErrorException : GoogleClientBaseException { }
    public class GoogleClientSignInInternalErrorException : GoogleClientBaseException { }
    public class GoogleClientNotInitializedErrorException : GoogleClientBaseException { }

    public interface IGoogleClientManager
    {
        event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;
        /// <summary>Token of the signed-in account; null until someone signs in.</summary>
        string AccessToken { get; }
        Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync();
    }
}

namespace Plugin.GoogleClient
{
    /// <summary>The phone's side: the phone (stubs/Device) answers the sign-in's questions.</summary>
    public static class PhoneHooks
    {
        /// <summary>Asked with a question; answers the line typed on the phone, or null/empty to cancel. Unset: every sign-in is cancelled.</summary>
        public static Func<string, Task<string>> Ask { get; set; }
    }

    public static class CrossGoogleClient
    {
        public static IGoogleClientManager Current { get; } = new PhoneGoogleClient();
    }

    internal sealed class PhoneGoogleClient : IGoogleClientManager
    {
        public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        public string AccessToken { get; private set; }

        public async Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync()
        {
            string email = PhoneHooks.Ask == null ? null : (await PhoneHooks.Ask("Google hesabı: e-posta adresi"))?.Trim();
            string name = string.IsNullOrEmpty(email) ? null : (await PhoneHooks.Ask("Google hesabı: ad soyad"))?.Trim();
            GoogleClientResultEventArgs<GoogleUser> result;
            if (string.IsNullOrEmpty(name))
                result = new GoogleClientResultEventArgs<GoogleUser>(null, GoogleActionStatus.Canceled);
            else
            {
                // The account's id stays the same for the same e-mail, as Google's does for an account.
                string id = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))).Substring(0, 20);
                int space = name.LastIndexOf(' ');
                AccessToken = Convert.ToHexString(Guid.NewGuid().ToByteArray());
                result = new GoogleClientResultEventArgs<GoogleUser>(new GoogleUser
                {
                    Id = id, Email = email, Name = name,
                    GivenName = space < 0 ? name : name.Substring(0, space), FamilyName = space < 0 ? "" : name.Substring(space + 1),
                    Picture = new Uri("https://accounts.google.example/photo/" + id),
                }, GoogleActionStatus.Completed);
            }
            OnLogin?.Invoke(this, result);
            return result;
        }
    }
}
