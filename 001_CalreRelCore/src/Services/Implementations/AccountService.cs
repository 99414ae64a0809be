/*
 * Wraps the backend's account endpoints: password and student login, token refresh, registration
 * (including Facebook, Google and Apple sign-in), profile edits, password recovery, class
 * membership and the province, district and school lookups. Requests go out by three routes: a raw
 * HttpClient for password login, Flurl calls built on _baseUri, and IRestClient.MakeApiCall with
 * the prebuilt URI fields for most of the rest. Password logins that return an access token are
 * stored in a local LiteDbService<LoginResult>. When a login or student login fails, that store
 * serves an offline sign-in. Several Flurl methods share a retry path: they clear
 * Settings.UseOffline, await the inherited ConnectionProblem, and call themselves again if it
 * returns true.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using MvvmCross;
using Newtonsoft.Json;

namespace CalreRel.Core.Services.Implementations
{
    public class AccountService : BaseService, IAccountService
    {
        private readonly IRestClient _restClient;
        /// <summary>
        /// Full endpoint URLs for the MakeApiCall-based methods, each fixed at construction by
        /// appending an action path to Constants.BaseUrl.
        /// </summary>
        private readonly string _registerUri = Constants.BaseUrl + "/Account/Register";
        private readonly string _editProfileUri = Constants.BaseUrl + "/Account/EditProfile";
        private readonly string _passwordRecoveryRequestUri = Constants.BaseUrl + "/Account/GetResetUserPasswordRequest";
        private readonly string _passwordRecoveryControlUri = Constants.BaseUrl + "/Account/CheckResetUserPasswordCode";
        private readonly string _passwordResetUri = Constants.BaseUrl + "/Account/ResetPassword";
        private readonly string _saveOneSignalPlayerIdUri = Constants.BaseUrl + "/Account/SaveOneSignalPlayer";
        private readonly string _reSyncUri = Constants.BaseUrl + "/Account/ReSyncCurrentUser";
        private readonly string _getUserGroupsUri = Constants.BaseUrl + "/Account/GetUserGroups";
        private readonly string _getUserGroupsIdUri = Constants.BaseUrl + "/Account/GetUserGroupsId";
        private readonly string _getMainUserGroupsSelectListUri = Constants.BaseUrl + "/Account/GetMainUserGroupsSelectList";
        private readonly string _changePasswordUri = Constants.BaseUrl + "/Account/ChangePassword";
        private readonly string _registerSocialUser = Constants.BaseUrl + "/Account/SocialLogin";
        private readonly string _addClassToUserUri = Constants.BaseUrl + "/Account/AddClassToUser";
        private readonly string _addClassesToUserUri = Constants.BaseUrl + "/Account/AddClassesToUser";
        private readonly string _getProvincesUri = Constants.BaseUrl + "/Account/GetProvinces";
        private readonly string _getDistrictsUri = Constants.BaseUrl + "/Account/GetDistricts";
        private readonly string _getSchollsUri = Constants.BaseUrl + "/Account/GetSchools";
        private readonly string _studentLogin = Constants.BaseUrl + "/Account/StudentLogin";

        /// <summary>
        /// Successful password logins are upserted here with their password run through Encrypt,
        /// and the offline branches of DoLoginAsync and StudentLogin search it.
        /// </summary>
        private readonly LiteDbService<LoginResult> _loginResultDb;

        /// <summary>
        /// Common prefix for the Flurl-built calls, each of which appends its action as a path
        /// segment, so "DeleteAccount" becomes Constants.BaseUrl + "/Account/DeleteAccount".
        /// </summary>
        private static readonly string _baseUri = string.Concat(Constants.BaseUrl, "/Account");

        public AccountService(IRestClient restClient)
        {
            _restClient = restClient;
            // The constructor creates the local store itself rather than taking it from the
            // container, so each AccountService instance opens its own LiteDbService.
            _loginResultDb = new LiteDbService<LoginResult>();
        }

        /// <summary>
        /// Posts a password grant to the /login endpoint, stores the result when it carries an
        /// access token, and on any exception retries or falls back to the locally stored login for
        /// the same e-mail.
        /// </summary>
        public async Task<LoginResult> DoLoginAsync(LoginModel model)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    using (var request = new HttpRequestMessage
                    {
                        RequestUri = new Uri(Constants.BaseUrl + "/login"),
                        Method = HttpMethod.Post
                    })
                    {
                        request.Headers.Add(HttpRequestHeader.ContentType.ToString(), "application/x-www-form-urlencoded");

                        // Email and Password are URL-encoded so characters such as & or + cannot
                        // split the form body. RememberMe and SocialAccount are inserted through
                        // their string forms without encoding.
                        request.Content = new StringContent($@"grant_type=password&username={WebUtility.UrlEncode(model.Email)}&password={WebUtility.UrlEncode(model.Password)}&remember={model.RememberMe}&socialaccount={model.SocialAccount}",
                            Encoding.UTF8,
                            "application/x-www-form-urlencoded");

                        // The HTTP status is not checked here; whatever JSON the server returns is
                        // deserialized and handed back, so a failed login reaches the caller as a
                        // LoginResult with its error field set.
                        var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        var loginResult = JsonConvert.DeserializeObject<LoginResult>(json);
                        // A body of "null" deserializes to null, which is turned into a
                        // LoginResult carrying only an error message.
                        if (loginResult == null)
                            return new LoginResult { error = "Giriş Başarısız" };
                        if (!string.IsNullOrEmpty(loginResult.access_token))
                        {
                            // The entered password is kept in Encrypt form so the offline branch
                            // can Decrypt it and compare it with the plain text the user types.
                            loginResult.hashed_password = model.Password.Encrypt();
                            _loginResultDb.Upsert(loginResult);
                            return loginResult;
                        }

                        return loginResult;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.Log(ex);

                // UseOffline is cleared before ConnectionProblem is consulted. If that returns
                // true, the whole login, including the HTTP request, runs again from the start.
                Settings.UseOffline = false;
                var connection = await ConnectionProblem(ex);
                if (connection) return await DoLoginAsync(model);

                var offlineLogin = _loginResultDb.All().FirstOrDefault(c => c.user_mail == model.Email);
                if (offlineLogin == null)
                {
                    return new LoginResult { error = "Bu hesap için çevrimdışı giriş bilgisi bulunamadı. Giriş yapabilmek için internet bağlantısı gerekmektedir." };
                }

                // On a match, the stored LoginResult is returned as it was saved, including the
                // access token from that earlier online login.
                if (model.Password == offlineLogin.hashed_password.Decrypt())
                {
                    return offlineLogin;
                }

                return new LoginResult { error = "Parola hatalı." };
            }
        }

        /// <summary>
        /// Posts studentNumber and schoolId as query parameters with no body. If the request fails
        /// and no retry happens, it answers from the stored logins instead.
        /// </summary>
        public async Task<ResultStatus> StudentLogin(string studentNumber, int schoolId)
        {
            try
            {
                var result = await _baseUri
                    .AppendPathSegment("StudentLogin")
                    .SetQueryParams(new
                    {
                        studentNumber, schoolId
                    })
                    .PostAsync()
                    .ReceiveJson<ResultStatus>();

                return result;
            }
            catch (FlurlHttpException ex)
            {
                Logs.Log(ex);
                Settings.UseOffline = false;
                var connection = await ConnectionProblem(ex);
                if (connection) return await StudentLogin(studentNumber, schoolId);

                // The stored user with this very student number; its e-mail is handed on as the
                // server hands it, and DoLoginAsync then checks the password offline.
                var offlineLogin = _loginResultDb.All().FirstOrDefault(c => c.current_user != null && JsonConvert.DeserializeObject<LoginModel>(c.current_user).StudentNumber == studentNumber);
                if (offlineLogin == null)
                {
                    return new ResultStatus().AddError("Bu hesap için çevrimdışı giriş bilgisi bulunamadı. Giriş yapabilmek için internet bağlantısı gerekmektedir.");
                }

                // The success carries only the stored e-mail in extraData; for example, a stored
                // user whose current_user JSON has StudentNumber "123" yields Email = that user's
                // user_mail.
                return new ResultStatus().AddSuccess("", extraData: new { Email = offlineLogin.user_mail });
            }

        }


        /// <summary>
        /// Exchanges the current user's refresh token for a new LoginResult. Unlike DoLoginAsync,
        /// the result is not written to the local store.
        /// </summary>
        public async Task<LoginResult> DoLoginAsyncWithRefreshToken()
        {
            try
            {
                // IWorkContext is resolved from the MvvmCross container at call time. If there is
                // no current user, refresh_token is sent as null rather than throwing.
                var workContext = Mvx.IoCProvider.Resolve<IWorkContext>();
                var result = await (Constants.BaseUrl + "/login")
                    .PostUrlEncodedAsync(new
                    {
                        grant_type = "refresh_token",
                        refresh_token = workContext?.CurrentUser?.RefreshToken
                    })
                    .ReceiveJson<LoginResult>();

                return result;
            }
            catch (FlurlHttpException ex)
            {
                Logs.Log(ex);

                // Callers get null for any Flurl failure and must check for it; there is no
                // ConnectionProblem retry on this path.
                return null;
            }
        }

        /// <summary>
        /// The e-mail is wrapped in an anonymous object so it is sent as a named "email" field.
        /// </summary>
        public async Task<HttpResponseMessage> PasswordRecoveryRequestAsync(string email)
        {
            var model = new
            {
                email
            };
            return await _restClient.MakeApiCall<HttpResponseMessage>(_passwordRecoveryRequestUri, HttpMethod.Post, model, true);
        }

        public async Task<HttpResponseMessage> PasswordRecoveryControlAsync(PasswordResetModel passwordResetModel)
        {
            return await _restClient.MakeApiCall<HttpResponseMessage>(_passwordRecoveryControlUri, HttpMethod.Post, passwordResetModel, true);
        }

        public async Task<HttpResponseMessage> ResetPasswordAsync(PasswordResetModel passwordResetModel)
        {
            return await _restClient.MakeApiCall<HttpResponseMessage>(_passwordResetUri, HttpMethod.Post, passwordResetModel);
        }

        public async Task<ResultStatus> ChangePasswordAsync(PasswordResetModel changePasswordModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_changePasswordUri, HttpMethod.Post, changePasswordModel);
        }

        public async Task<ResultStatus> DoRegister(RegisterModel registerModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_registerUri, HttpMethod.Post, registerModel);
        }

        public async Task<ResultStatus> EditProfile(RegisterModel registerModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_editProfileUri, HttpMethod.Post, registerModel);
        }

        /// <summary>
        /// Fetches the current user from ReSyncCurrentUser with the request passed through
        /// SetToken, and returns null on any Flurl failure without logging.
        /// </summary>
        public async Task<CurrentUser> GetCurrentUser()
        {
            try
            {
                return await _baseUri
                .AppendPathSegment("ReSyncCurrentUser")
                .SetToken()
                .GetJsonAsync<CurrentUser>();
            }
            catch (FlurlHttpException)
            {
                return null;
            }
        }

        public async Task<ObservableCollection<SelectListItem>> GetUserGroups()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getUserGroupsUri, HttpMethod.Get);
        }

        /// <summary>
        /// GetClassGroupsId and GetBranchGroupsId call the same GetUserGroupsId endpoint; only the
        /// branch variant adds type = UserGroupType.BranchGroup.
        /// </summary>
        public async Task<ObservableCollection<SelectListItem>> GetClassGroupsId()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getUserGroupsIdUri, HttpMethod.Get);
        }

        public async Task<ObservableCollection<SelectListItem>> GetBranchGroupsId()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getUserGroupsIdUri, HttpMethod.Get, new { type = UserGroupType.BranchGroup }, true);
        }

        public async Task<ObservableCollection<ClassGroupModel>> GetMainUserGroupsSelectList()
        {
            return await _restClient.MakeApiCall<ObservableCollection<ClassGroupModel>>(_getMainUserGroupsSelectListUri, HttpMethod.Get);
        }

        /// <summary>
        /// The task from MakeApiCall is returned without awaiting, so its exceptions surface
        /// wherever the caller awaits it.
        /// </summary>
        public Task SaveOneSignalPlayerAsync(OneSignalPlayerModel oneSignalPlayerModel)
        {
            return _restClient.MakeApiCall<HttpResponseMessage>(_saveOneSignalPlayerIdUri, HttpMethod.Post, oneSignalPlayerModel, false, false);
        }

        public async Task<ResultStatus> AddClassToUserAsync(Guid userGroupGuid)
        {
            var model = new
            {
                userGroupGuid
            };

            return await _restClient.MakeApiCall<ResultStatus>(_addClassToUserUri, HttpMethod.Post, model, true);
        }

        /// <summary>
        /// The id array itself is the payload, for example [3, 7], with no wrapping object.
        /// </summary>
        public async Task<ResultStatus> AddClassesToUserAsync(int[] userGroupIds)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_addClassesToUserUri, HttpMethod.Post, userGroupIds, true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetProvinces()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getProvincesUri, HttpMethod.Get);
        }

        public async Task<ObservableCollection<SelectListItem>> GetDistricts(int provinceId)
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getDistrictsUri, HttpMethod.Get, new
            {
                provinceId
            }, true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetSchools(int districtId)
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getSchollsUri, HttpMethod.Get, new
            {
                districtId
            }, true);
        }
        /// <summary>
        /// Creates a school under a district and returns it as a SelectListItem, or null when the
        /// call fails and ConnectionProblem declines a retry.
        /// </summary>
        public async Task<SelectListItem> AddSchool(int districtId, string schoolName)
        {
            try
            {
                var result = await _baseUri
                    .AppendPathSegment("AddSchool")
                    .SetQueryParams(new
                    {
                        districtId,
                        schoolName
                    })
                    .PostAsync()
                    .ReceiveJson<SelectListItem>();

                return result;
            }
            catch (FlurlHttpException ex)
            { 
                Settings.UseOffline = false;
                var connection = await ConnectionProblem(ex);
                if (connection) return await AddSchool(districtId, schoolName);

                return null;
            }
        }

        /// <summary>
        /// Sends an authenticated POST to DeleteAccount and returns the server's ResultStatus. If
        /// the connection cannot be restored, it returns a ResultStatus with an error instead of
        /// throwing.
        /// </summary>
        public async Task<ResultStatus> DeleteAccount()
        {
            try
            {
                var result = await _baseUri
                    .AppendPathSegment("DeleteAccount")
                    .SetToken()
                    .PostAsync()
                    .ReceiveJson<ResultStatus>();
                return result;
            }
            catch (FlurlHttpException ex)
            {
                Settings.UseOffline = false;
                var connection = await ConnectionProblem(ex);
                if (connection) return await DeleteAccount();

                return new ResultStatus().AddError("Bağlantı sağlanamadıği için işlem gerçekleştirilemedi.");
            }
        }

        /// <summary>
        /// Facebook, Google and Apple registrations all post a SocialUser to the same SocialLogin
        /// endpoint and differ only in how the fields are filled. Here user.Picture and its Data
        /// are dereferenced, so both must be set.
        /// </summary>
        public async Task<ResultStatus> RegisterFacebookUser(FacebookUser user, Enums.ProjectRoles projectRole)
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
                AccessToken = user.AccessToken,
                ProjectRole = projectRole
            };
            return await _restClient.MakeApiCall<ResultStatus>(_registerSocialUser, HttpMethod.Post, model);
        }

        /// <summary>
        /// The provider name comes from Constants rather than from the user object, and
        /// user.Picture must be non-null because its AbsoluteUri is read.
        /// </summary>
        public async Task<ResultStatus> RegisterGoogleUser(Plugin.GoogleClient.Shared.GoogleUser user, string accessToken, Enums.ProjectRoles projectRole)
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
                AccessToken = accessToken,
                ProjectRole = projectRole
            };
            return await _restClient.MakeApiCall<ResultStatus>(_registerSocialUser, HttpMethod.Post, model);
        }

        public async Task<ResultStatus> RegisterAppleUser(AppleSignIn.AppleAccount user, Enums.ProjectRoles projectRole)
        {
            string name = !String.IsNullOrEmpty(user.Name)? user.Name : (!String.IsNullOrEmpty(user.Email)? user.Email : "Apple");
            // The surname is added only on the "Apple" fallback, which also matches a user whose
            // actual name is "Apple".
            string lastName = name == "Apple"? "Kullanıcısı" : "";
            string fullName = name + " " + lastName;

            var model = new SocialUser
            {
                FirstName = name,
                LastName = lastName,
                Name = fullName,
                Email = string.IsNullOrEmpty(user.Email)? user.UserId+"@apple.com" : user.Email,
                ProviderSytemName = Constants.SocailAuthProviders.AppleSystemName,
                Id = user.UserId,
                AccessToken = user.AccessToken,
                ProjectRole = projectRole
            };
            return await _restClient.MakeApiCall<ResultStatus>(_registerSocialUser, HttpMethod.Post, model);
        }
    }
}
