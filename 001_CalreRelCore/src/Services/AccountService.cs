/*
 * Turns account operations into calls on the injected IRestClient: each method sends a model or a
 * small anonymous object to a fixed endpoint built from Constants.BaseUrl, and login and token
 * refresh use the client's dedicated calls instead of MakeApiCall. Facebook and Google sign-in
 * take two steps. A profile is first read straight from the provider with the user's access token,
 * then mapped into a SocialUser and posted to the shared SocialLogin endpoint. Apple accounts are
 * mapped directly without a provider call. Lookup lists come back as
 * ObservableCollection<SelectListItem>, and every MakeApiCall here passes the same message string.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.AppContext;
using CalreRel.Core.AppleSignIn;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Rest;
using CalreRel.Core.Rest.Interfaces;
using Newtonsoft.Json.Linq;
using Plugin.GoogleClient.Shared;

namespace CalreRel.Core.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Set once by the constructor and used by every method; nothing in this class replaces it.
        /// </summary>
        private readonly IRestClient _restClient;
        /// <summary>
        /// Each address is fixed when the instance is built, by appending an action path to
        /// Constants.BaseUrl.
        /// </summary>
        readonly string _registerUri = Constants.BaseUrl + "/Account/Register";
        readonly string _editProfileUri = Constants.BaseUrl + "/Account/EditProfile";
        readonly string _passwordRecoveryRequestUri = Constants.BaseUrl + "/Account/GetResetUserPasswordRequest";
        readonly string _passwordRecoveryControlUri = Constants.BaseUrl + "/Account/CheckResetUserPasswordCode";
        readonly string _passwordResetUri = Constants.BaseUrl + "/Account/ResetPassword";
        readonly string _saveOneSignalPlayerIdUri = Constants.BaseUrl + "/Account/SaveOneSignalPlayer";
        readonly string _reSyncUri = Constants.BaseUrl + "/Account/ReSyncCurrentUser";
        readonly string _getUserGroupsUri = Constants.BaseUrl + "/Account/GetUserGroups";
        readonly string _getUserGroupsIdUri = Constants.BaseUrl + "/Account/GetUserGroupsId";
        readonly string _changePasswordUri = Constants.BaseUrl + "/Account/ChangePassword";
        /// <summary>
        /// One endpoint serves Facebook, Google and Apple registration; the three callers differ
        /// only in how they fill SocialUser.
        /// </summary>
        readonly string _registerSocialUser = Constants.BaseUrl + "/Account/SocialLogin";
        readonly string _addClassToUserUri = Constants.BaseUrl + "/Account/AddClassToUser";
        readonly string _addClassesToUserUri = Constants.BaseUrl + "/Account/AddClassesToUser";
        readonly string _getProvincesUri = Constants.BaseUrl + "/Account/GetProvinces";
        readonly string _getDistrictsUri = Constants.BaseUrl + "/Account/GetDistricts";
        readonly string _getSchollsUri = Constants.BaseUrl + "/Account/GetSchools";



        public AccountService(IRestClient restClient)
        {
            _restClient = restClient;
        }



        /// <summary>
        /// No address is passed from here, so the login endpoint and request shape are decided
        /// inside the REST client's MakeLoginCall.
        /// </summary>
        public async Task<LoginResult> DoLoginAsync(LoginModel loginModel)
        {
            return await _restClient.MakeLoginCall<LoginResult>(loginModel);
        }

        /// <summary>
        /// Takes no arguments, so whatever refresh token is sent must already be held by the REST
        /// client rather than by this service.
        /// </summary>
        public async Task<LoginResult> DoLoginAsyncWithRefreshToken()
        {
            return await _restClient.MakeRefreshTokenCall<LoginResult>();
        }

        /// <summary>
        /// The email is wrapped in an anonymous object, so the body carries one field named email;
        /// this call and the code check pass true as the first flag, while ResetPasswordAsync
        /// passes false.
        /// </summary>
        public async Task<HttpResponseMessage> PasswordRecoveryRequestAsync(string email)
        {
            return await _restClient.MakeApiCall<HttpResponseMessage>(_passwordRecoveryRequestUri, HttpMethod.Post, new { email }, true, true, "Yükleniyor");
        }

        public async Task<HttpResponseMessage> PasswordRecoveryControlAsync(PasswordResetModel passwordResetModel)
        {
            return await _restClient.MakeApiCall<HttpResponseMessage>(_passwordRecoveryControlUri, HttpMethod.Post, passwordResetModel, true, true, "Yükleniyor");
        }

        public async Task<HttpResponseMessage> ResetPasswordAsync(PasswordResetModel passwordResetModel)
        {
            return await _restClient.MakeApiCall<HttpResponseMessage>(_passwordResetUri, HttpMethod.Post, passwordResetModel, false, true, "Yükleniyor");

        }

        /// <summary>
        /// Reuses PasswordResetModel as the body but parses the reply into ResultStatus instead of
        /// returning the raw HttpResponseMessage like the recovery calls do.
        /// </summary>
        public async Task<ResultStatus> ChangePasswordAsync(PasswordResetModel changePasswordModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_changePasswordUri, HttpMethod.Post, changePasswordModel, false, true, "Yükleniyor");

        }

        /// <summary>
        /// DoRegister and EditProfile send the same RegisterModel type and differ only in endpoint.
        /// </summary>
        public async Task<ResultStatus> DoRegister(RegisterModel registerModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_registerUri, HttpMethod.Post, registerModel, false, true, "Yükleniyor");
        }

        public async Task<ResultStatus> EditProfile(RegisterModel registerModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_editProfileUri, HttpMethod.Post, registerModel, false, true, "Yükleniyor");
        }


        /// <summary>
        /// Re-reads the signed-in user from the server with a bodyless GET; this and
        /// SaveOneSignalPlayerAsync are the only calls here that pass false for both flags.
        /// </summary>
        public async Task<CurrentUser> GetCurrentUser()
        {
            return await _restClient.MakeApiCall<CurrentUser>(_reSyncUri, HttpMethod.Get, null, false, false, "Yükleniyor");
        }

        public async Task<ObservableCollection<SelectListItem>> GetUserGroups()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getUserGroupsUri, HttpMethod.Get, null, false, true, "Yükleniyor");
        }

        public async Task<ObservableCollection<SelectListItem>> GetUserGroupsId()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getUserGroupsIdUri, HttpMethod.Get, null, false, true, "Yükleniyor");
        }

        /// <summary>
        /// Returns the client's task directly instead of awaiting it, so callers get a plain Task
        /// and the response value is dropped.
        /// </summary>
        public Task SaveOneSignalPlayerAsync(OneSignalPlayerModel oneSignalPlayerModel)
        {
            return _restClient.MakeApiCall<HttpResponseMessage>(_saveOneSignalPlayerIdUri, HttpMethod.Post, oneSignalPlayerModel, false, false, "Yükleniyor");
        }

        /// <summary>
        /// Queries the Facebook Graph API with the token in the query string, then copies the token
        /// onto the returned profile so RegisterFacebookUser can forward it later.
        /// </summary>
        public async Task<FacebookUser> GetFacebookProfileAsync(string accessToken)
        {
            string requestUrl = "https://graph.facebook.com/v3.2/me/?fields=name,picture,email,first_name,last_name&access_token=" + accessToken;

            var result = await _restClient.MakeApiCall<FacebookUser>(requestUrl, HttpMethod.Get, null, false, true, "Yükleniyor");
            result.AccessToken = accessToken;
            return result;
        }

        /// <summary>
        /// The picture address comes from the nested Picture.Data.Url, and the provider name is
        /// read from the profile object itself rather than from Constants.
        /// </summary>
        public async Task<ResultStatus> RegisterFacebookUser(FacebookUser user)
        {
            var model = new SocialUser
            {
                FirstName = user.FirstName,
                LastName = user.LastName,
                Name = user.Name,
                Email = user.Email,
                ProfilePicture = user.Picture.Data.Url,
                ProviderSytemName = user.ProviderSytemName,
                Id = user.Id,
                AccessToken = user.AccessToken
            };
            return await _restClient.MakeApiCall<ResultStatus>(_registerSocialUser, HttpMethod.Post, model, false, true, "Yükleniyor");
        }

        /// <summary>
        /// Sends one group Guid as a field named userGroupGuid, whereas AddClassesToUserAsync posts
        /// a bare array of integer ids as the whole body.
        /// </summary>
        public async Task<ResultStatus> AddClassToUserAsync(Guid userGroupGuid)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_addClassToUserUri, HttpMethod.Post, new { userGroupGuid = userGroupGuid }, true, true, "Yükleniyor");
        }

        public async Task<ResultStatus> AddClassesToUserAsync(int[] userGroupIds)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_addClassesToUserUri, HttpMethod.Post, userGroupIds, true, true, "Yükleniyor");
        }

        /// <summary>
        /// Unlike the Facebook path, the token is not stored on the returned profile, so
        /// RegisterGoogleUser takes it as a separate argument.
        /// </summary>
        public async Task<GoogleUser> GetGoogleUserProfileAsync(string accessToken)
        {
            string requestUrl = "https://www.googleapis.com/plus/v1/people/me?access_token=" + accessToken;
            var result = await _restClient.MakeApiCall<GoogleUser>(requestUrl, HttpMethod.Get, null, false, true, "Yükleniyor");
            return result;

        }

        /// <summary>
        /// ProfilePicture is taken from the Uri's AbsoluteUri, and the provider name comes from
        /// Constants.SocailAuthProviders.GoogleSystemName.
        /// </summary>
        public async Task<ResultStatus> RegisterGoogleUser(GoogleUser user, string accessToken)
        {
            var model = new SocialUser
            {
                FirstName = user.GivenName,
                LastName = user.FamilyName,
                Name = user.Name,
                Email = user.Email,
                ProfilePicture = user.Picture.AbsoluteUri,
                ProviderSytemName = Constants.SocailAuthProviders.GoogleSystemName,
                Id = user.Id,
                AccessToken = accessToken
            };
            return await _restClient.MakeApiCall<ResultStatus>(_registerSocialUser, HttpMethod.Post, model, false, true, "Yükleniyor");
        }

        public async Task<ResultStatus> RegisterAppleUser(AppleAccount user)
        {
            string name = !String.IsNullOrEmpty(user.Name)? user.Name : (!String.IsNullOrEmpty(user.Email)? user.Email : "Apple");
            string lastName = name == "Apple"? "Kullanıcısı" : "";
            string fullName = name + " " + lastName;

            // With no email on the account, one is built from UserId plus an apple.com suffix, so
            // the Email field is never sent empty.
            var model = new SocialUser
            {
                FirstName = name,
                LastName = lastName,
                Name = fullName,
                Email = string.IsNullOrEmpty(user.Email)? user.UserId+"@apple.com" : user.Email,
                ProviderSytemName = Constants.SocailAuthProviders.AppleSystemName,
                Id = user.UserId,
                AccessToken = user.AccessToken
            };
            return await _restClient.MakeApiCall<ResultStatus>(_registerSocialUser, HttpMethod.Post, model, false, true, "Yükleniyor");
        }

        /// <summary>
        /// Provinces, districts and schools are fetched the same way; GetDistricts and GetSchools
        /// add a single named id field, provinceId or districtId, to the GET and pass true as the
        /// first flag.
        /// </summary>
        public async Task<ObservableCollection<SelectListItem>> GetProvinces()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getProvincesUri, HttpMethod.Get, null, false, true, "Yükleniyor");
        }

        public async Task<ObservableCollection<SelectListItem>> GetDistricts(int provinceId)
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getDistrictsUri, HttpMethod.Get, new { provinceId = provinceId }, true, true, "Yükleniyor");
        }

        public async Task<ObservableCollection<SelectListItem>> GetSchools(int districtId)
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getSchollsUri, HttpMethod.Get, new { districtId = districtId }, true, true, "Yükleniyor");
        }
    }
}
