using LiteDB;

namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// The token answer of /login, names as the server sends them. current_user is the user as a
    /// JSON string. A successful login is cached in LiteDB per e-mail (with hashed_password set by
    /// AccountService) for offline sign-in.
    /// </summary>
    public class LoginResult
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public double expires_in { get; set; }
        public string current_user { get; set; }
        [BsonId]
        public string user_mail { get; set; }
        public string hashed_password { get; set; }
        public string error { get; set; }
    }
}
