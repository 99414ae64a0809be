/*
 * Defines the account operations the app core calls: password and refresh-token login, password
 * recovery and change, registration and profile edits, and sign-up through Facebook, Google and
 * Apple profiles. It also covers class membership, push player registration and the province,
 * district and school lookups. Recovery and reset return raw HTTP responses, while most other
 * writes return a ResultStatus.
 */
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Rest;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.AppContext;
using Plugin.GoogleClient.Shared;
using CalreRel.Core.AppleSignIn;

namespace CalreRel.Core.Services
{
    public interface IAccountService
    {
        Task<LoginResult> DoLoginAsync(LoginModel loginModel);
        /// <summary>
        /// Takes no arguments, so any refresh token it uses comes from state outside the call.
        /// </summary>
        Task<LoginResult> DoLoginAsyncWithRefreshToken();
        Task<HttpResponseMessage> PasswordRecoveryRequestAsync(string email);
        Task<HttpResponseMessage> PasswordRecoveryControlAsync(PasswordResetModel passwordResetModel);
        Task<HttpResponseMessage> ResetPasswordAsync(PasswordResetModel passwordResetModel);
        Task<ResultStatus> ChangePasswordAsync(PasswordResetModel changePasswordModel);
        Task<ResultStatus> DoRegister(RegisterModel registerModel);
        Task<ResultStatus> EditProfile(RegisterModel registerModel);
        Task<CurrentUser> GetCurrentUser();
        Task<ObservableCollection<SelectListItem>> GetUserGroups();
        Task<ObservableCollection<SelectListItem>> GetUserGroupsId();
        Task SaveOneSignalPlayerAsync(OneSignalPlayerModel oneSignalPlayerModel);
        Task<FacebookUser> GetFacebookProfileAsync(string accessToken);
        Task<ResultStatus> RegisterFacebookUser(FacebookUser fbUser);
        Task<ResultStatus> AddClassToUserAsync(Guid userGroupGuid);
        Task<ResultStatus> AddClassesToUserAsync(int[] userGroupIds);
        Task<GoogleUser> GetGoogleUserProfileAsync(string accessToken);
        Task<ResultStatus> RegisterGoogleUser(GoogleUser user, string accessToken);
        Task<ResultStatus> RegisterAppleUser(AppleAccount user);
        Task<ObservableCollection<SelectListItem>> GetProvinces();
        /// <summary>
        /// Lookups chain by id: districts take a province id, and schools take a district id.
        /// </summary>
        Task<ObservableCollection<SelectListItem>> GetDistricts(int provinceId);
        Task<ObservableCollection<SelectListItem>> GetSchools(int districtId);
    }
}
