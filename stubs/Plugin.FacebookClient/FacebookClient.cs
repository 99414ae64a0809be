// Stand-in for Plugin.FacebookClient (not served by any registry here): Facebook sign-in, asking on
// the phone for the account to sign in with (PhoneHooks.Ask: its e-mail, then its name; an empty
// answer cancels). A user-data request answers the fields asked for (with the account's id and a new
// accessToken) as JSON, through OnUserData and the returned response; a cancel reports Canceled and
// hands no data. Called by the login page's "Facebook ile Bağlan" (LoginViewModel.LoginFacebookAsync,
// then AccountService.RegisterFacebookUser).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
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

    /// <summary>The phone's side: the phone (stubs/Device) answers the sign-in's questions.</summary>
    public static class PhoneHooks
    {
        /// <summary>Asked with a question; answers the line typed on the phone, or null/empty to cancel. Unset: every sign-in is cancelled.</summary>
        public static Func<string, Task<string>> Ask { get; set; }
    }

    public static class CrossFacebookClient
    {
        public static IFacebookClient Current { get; } = new PhoneFacebookClient();
    }

    internal sealed class PhoneFacebookClient : IFacebookClient
    {
        public event EventHandler<FBEventArgs<string>> OnUserData;

        public async Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read)
        {
            string email = PhoneHooks.Ask == null ? null : (await PhoneHooks.Ask("Facebook hesabı: e-posta adresi"))?.Trim();
            string name = string.IsNullOrEmpty(email) ? null : (await PhoneHooks.Ask("Facebook hesabı: ad soyad"))?.Trim();
            FacebookResponse<string> response;
            if (string.IsNullOrEmpty(name))
                response = new FacebookResponse<string>(null, FacebookActionStatus.Canceled);
            else
            {
                // The account's id stays the same for the same e-mail, as Facebook's does for an account.
                string id = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))).Substring(0, 16);
                int space = name.LastIndexOf(' ');
                var profile = new Dictionary<string, object>
                {
                    ["name"] = name, ["email"] = email,
                    ["first_name"] = space < 0 ? name : name.Substring(0, space), ["last_name"] = space < 0 ? "" : name.Substring(space + 1),
                    ["picture"] = new { data = new { url = "https://graph.facebook.example/" + id + "/picture" } },
                };
                var data = profile.Where(f => fields.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value);
                data["id"] = id;
                data["accessToken"] = Convert.ToHexString(Guid.NewGuid().ToByteArray());
                response = new FacebookResponse<string>(JsonSerializer.Serialize(data), FacebookActionStatus.Completed);
            }
            OnUserData?.Invoke(this, response);
            return response;
        }
    }
}

namespace Plugin.FacebookClient.Shared
{
    /// <summary>Placeholder: the app imports this namespace but uses nothing from it.</summary>
    public static class FacebookClientShared { }
}
