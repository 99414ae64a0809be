/*
 * Fetches the contact info with a single GET through the injected IRestClient, passing no payload;
 * unlike the Flurl-based services, it keeps no local cache and makes no online check of its own.
 */
using CalreRel.Core.Models.Contact;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class ContactService : IContactService
    {
        private readonly IRestClient _restClient;
        private readonly string _contactUri = $"{Constants.BaseUrl}/contact/GetContactInfo";

        public ContactService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public Task<ContactModel> GetContactInfo() =>
            _restClient.MakeApiCall<ContactModel>(_contactUri, System.Net.Http.HttpMethod.Get, null, false, true);
    }
}
