using System;
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.Models.Account;
using Newtonsoft.Json;

// CurrentUser lives in the AppContext namespace: every file that names the type imports
// CalreRel.Core.AppContext, while two of them (ProfileViewModel, StatisticsViewModel) import no
// Models namespace.
namespace CalreRel.Core.AppContext
{
    /// <summary>
    /// The signed-in user as the server describes it in LoginResult.current_user and in
    /// /Account/ReSyncCurrentUser. The token fields are filled in by WorkContext, not by the server.
    /// </summary>
    public class CurrentUser
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserTitle { get; set; }
        /// <summary>Address of the user's picture; empty when the user has none.</summary>
        public string AvatarStr { get; set; }
        public int? SchoolId { get; set; }

        public bool IsAdmin { get; set; }
        public bool IsTeacher { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool RequireReLogin { get; set; }
        public bool IsAuthenticated { get; set; }
        public bool IsInternalUser { get; set; }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime TokenEndTime { get; set; }

        public List<UserGroupInfo> UserGroups { get; set; } = new List<UserGroupInfo>();
        public List<UserGroupInfo> UserClasses { get; set; } = new List<UserGroupInfo>();
        public List<UserGroupInfo> UserBranches { get; set; } = new List<UserGroupInfo>();
        public List<UserRoleInfo> UserRoles { get; set; } = new List<UserRoleInfo>();
        public List<Permission> Permissions { get; set; } = new List<Permission>();

        /// <summary>
        /// TokenEndTime is a local clock time (WorkContext sets it to now + expires_in).
        /// </summary>
        [JsonIgnore]
        public bool TokenTimeIsUp => DateTime.Now >= TokenEndTime;

        [JsonIgnore]
        public bool HasAvatar => !string.IsNullOrEmpty(AvatarStr);

        [JsonIgnore]
        public string EmailStr => Email ?? "";

        [JsonIgnore]
        public string ClassNames => JoinNames(UserClasses);

        [JsonIgnore]
        public string BranchNames => JoinNames(UserBranches);

        public string GetRoleNames() => string.Join(", ", (UserRoles ?? new List<UserRoleInfo>()).Select(r => r.Name).Where(n => !string.IsNullOrEmpty(n)));

        /// <summary>
        /// True only when the user holds exactly this module/action pair; admins get no implicit
        /// rights here (callers add "|| IsAdmin" themselves where they want that).
        /// </summary>
        public bool IsUserAllowed(Permission permission) =>
            permission != null && Permissions != null && Permissions.Contains(permission);

        public bool IsUserAllowedAnyOf(params Permission[] permissions) =>
            permissions != null && permissions.Any(IsUserAllowed);

        private static string JoinNames(IEnumerable<UserGroupInfo> groups) =>
            string.Join(", ", (groups ?? Enumerable.Empty<UserGroupInfo>()).Select(g => g.Name).Where(n => !string.IsNullOrEmpty(n)));
    }

    /// <summary>A class, branch or user group the user belongs to.</summary>
    public class UserGroupInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class UserRoleInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
