using CalreRel.Core.Models.Common;

namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// Credentials for /login; also kept in Settings.RememberedLoginModel when "remember me" is on.
    /// </summary>
    public class LoginModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public bool SocialAccount { get; set; }
        public string StudentNumber { get; set; }
        public SelectListItem School { get; set; }
    }
}
