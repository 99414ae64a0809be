using Newtonsoft.Json;

namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// The Graph "me" profile (fields name, picture, email, first_name, last_name). AccessToken is
    /// copied in by AccountService after the call.
    /// </summary>
    public class FacebookUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        [JsonProperty("first_name")]
        public string FirstName { get; set; }
        [JsonProperty("last_name")]
        public string LastName { get; set; }
        public string Email { get; set; }
        public FacebookPicture Picture { get; set; }
        public string AccessToken { get; set; }
        public string ProviderSytemName { get; set; } = Constants.SocailAuthProviders.FacebookSystemName;
    }

    public class FacebookPicture
    {
        public FacebookPictureData Data { get; set; }
    }

    public class FacebookPictureData
    {
        public string Url { get; set; }
    }
}
