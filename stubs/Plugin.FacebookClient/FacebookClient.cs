// Stand-in for Plugin.FacebookClient (not served by any registry here): Facebook sign-in on a phone
// that has no Facebook account. A user-data request ends at once as cancelled (reported through
// OnUserData and the returned response) and hands no data. Only the social-login copies of the login
// view model (LoginViewModel.2/.3) call it.
using System;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public enum FacebookActionStatus { Canceled, Unauthorized, Completed, Error }

    public enum FacebookPermissionType { Read }

    public class FBEventArgs<T> : EventArgs
    {
        public FBEventArgs(T data, FacebookActionStatus status) { Data = data; Status = status; }
        public T Data { get; }
        public FacebookActionStatus Status { get; }
    }

    public class FacebookResponse<T> : FBEventArgs<T>
    {
        public FacebookResponse(T data, FacebookActionStatus status) : base(data, status) { }
    }

    public interface IFacebookClient
    {
        event EventHandler<FBEventArgs<string>> OnUserData;
        Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read);
    }

    public static class CrossFacebookClient
    {
        public static IFacebookClient Current { get; } = new NoAccountFacebookClient();
    }

    internal sealed class NoAccountFacebookClient : IFacebookClient
    {
        public event EventHandler<FBEventArgs<string>> OnUserData;

        public Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read)
        {
            var response = new FacebookResponse<string>(null, FacebookActionStatus.Canceled);
            OnUserData?.Invoke(this, response);
            return Task.FromResult(response);
        }
    }
}

namespace Plugin.FacebookClient.Shared
{
    /// <summary>Placeholder: the app imports this namespace but uses nothing from it.</summary>
    public static class FacebookClientShared { }
}
