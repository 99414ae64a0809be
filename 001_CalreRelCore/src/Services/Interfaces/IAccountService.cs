/*
 * Declares the account contract, with every member asynchronous. It covers logins by credentials,
 * refresh token or student number; password recovery, reset and change; and registration,
 * including Facebook, Google and Apple accounts. It also covers profile edits, account deletion,
 * group and class assignment, and province, district and school lookups. The password recovery
 * request, control and reset calls return the raw HttpResponseMessage, so callers read the status
 * themselves. Most other calls return a ResultStatus or a select-list collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Common;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IAccountService
    {
        Task<LoginResult> DoLoginAsync(LoginModel loginModel);
        /// <summary>
        /// Takes no arguments, so the refresh token has to come from state held by the
        /// implementation.
        /// </summary>
        Task<LoginResult> DoLoginAsyncWithRefreshToken();
        Task<ResultStatus> StudentLogin(string studentNumber, int schoolId);
        Task<HttpResponseMessage> PasswordRecoveryRequestAsync(string email);
        Task<HttpResponseMessage> PasswordRecoveryControlAsync(PasswordResetModel passwordResetModel);
        Task<HttpResponseMessage> ResetPasswordAsync(PasswordResetModel passwordResetModel);
        Task<ResultStatus> ChangePasswordAsync(PasswordResetModel changePasswordModel);
        Task<ResultStatus> DoRegister(RegisterModel registerModel);
        Task<ResultStatus> EditProfile(RegisterModel registerModel);
        Task<CurrentUser> GetCurrentUser();
        Task<ObservableCollection<SelectListItem>> GetUserGroups();
        Task<ObservableCollection<SelectListItem>> GetClassGroupsId();
        Task<ObservableCollection<SelectListItem>> GetBranchGroupsId();
        Task<ObservableCollection<ClassGroupModel>> GetMainUserGroupsSelectList();
        Task SaveOneSignalPlayerAsync(OneSignalPlayerModel oneSignalPlayerModel);
        /// <summary>
        /// Adds one group by Guid, while the next member takes an array of integer ids to add
        /// several at once.
        /// </summary>
        Task<ResultStatus> AddClassToUserAsync(Guid userGroupGuid);
        Task<ResultStatus> AddClassesToUserAsync(int[] userGroupIds);
        /// <summary>
        /// The lookups chain: a province id from this list selects districts, and a district id
        /// then selects schools.
        /// </summary>
        Task<ObservableCollection<SelectListItem>> GetProvinces();
        Task<ObservableCollection<SelectListItem>> GetDistricts(int provinceId);
        Task<ObservableCollection<SelectListItem>> GetSchools(int districtId);
        /// <summary>
        /// Returns the created school as a SelectListItem, the same shape that GetSchools lists.
        /// </summary>
        Task<SelectListItem> AddSchool(int districtId, string schoolName);
        Task<ResultStatus> DeleteAccount();
        Task<ResultStatus> RegisterFacebookUser(FacebookUser user, Enums.ProjectRoles projectRole);
        /// <summary>
        /// Unlike the Facebook and Apple variants, Google registration also takes the access token
        /// apart from the user object.
        /// </summary>
        Task<ResultStatus> RegisterGoogleUser(Plugin.GoogleClient.Shared.GoogleUser user, string accessToken, Enums.ProjectRoles projectRole);
        Task<ResultStatus> RegisterAppleUser(AppleSignIn.AppleAccount user, Enums.ProjectRoles projectRole);
    }
}
