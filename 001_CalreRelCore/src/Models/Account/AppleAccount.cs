namespace CalreRel.Core.AppleSignIn
{
    /// <summary>
    /// What Sign in with Apple hands back; Name and Email may be empty after the first sign-in.
    /// </summary>
    public class AppleAccount
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string AccessToken { get; set; }
    }
}
