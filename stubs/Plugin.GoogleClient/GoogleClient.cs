// Stand-in for Plugin.GoogleClient (not served by any registry here): Google sign-in on a phone that
// has no Google account. GoogleUser is the profile the app reads from its server; a login request
// ends at once as cancelled (reported through OnLogin and the returned result) and signs in no one.
// Only the social-login copies of the login view model (LoginViewModel.2/.3) call the login members.
using System;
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
        /// <summary>Token of the signed-in account; null, since no one signs in on this phone.</summary>
        string AccessToken { get; }
        Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync();
    }
}

namespace Plugin.GoogleClient
{
    public static class CrossGoogleClient
    {
        public static IGoogleClientManager Current { get; } = new NoAccountGoogleClient();
    }

    internal sealed class NoAccountGoogleClient : IGoogleClientManager
    {
        public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        public string AccessToken => null;

        public Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync()
        {
            var result = new GoogleClientResultEventArgs<GoogleUser>(null, GoogleActionStatus.Canceled);
            OnLogin?.Invoke(this, result);
            return Task.FromResult(result);
        }
    }
}
