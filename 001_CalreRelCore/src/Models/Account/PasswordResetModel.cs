namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// Shared by the recovery request/check/reset steps (Email, Code, Password) and by the change
    /// password call (OldPassword, Password, ConfirmPassword).
    /// </summary>
    public class PasswordResetModel
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public string OldPassword { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
