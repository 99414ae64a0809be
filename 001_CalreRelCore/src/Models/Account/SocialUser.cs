namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// Body of /Account/SocialLogin, built from a Facebook, Google or Apple profile.
    /// </summary>
    public class SocialUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string ProfilePicture { get; set; }
        public string ProviderSytemName { get; set; }
        public string AccessToken { get; set; }
        public CalreRel.Core.Enums.ProjectRoles ProjectRole { get; set; }
    }
}
