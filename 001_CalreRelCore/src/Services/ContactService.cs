/*
 * Loads contact information with a single bodyless GET to one fixed endpoint through the injected
 * IRestClient.
 */
using System.Threading.Tasks;
using CalreRel.Core.Models.Contact;
using CalreRel.Core.Rest.Interfaces;

namespace CalreRel.Core.Services
{
    public class ContactService : IContactService
    {
        private readonly IRestClient _restClient;
        readonly string _contactUri = Constants.BaseUrl + "/contact/GetContactInfo";

        public ContactService(IRestClient restClient)
        {
            _restClient = restClient;
        }



        /// <summary>
        /// Returns the client's task directly, with the reply deserialized into ContactModel by the
        /// client.
        /// </summary>
        public Task<ContactModel> GetContactInfo()
        {
            return _restClient.MakeApiCall<ContactModel>(_contactUri, System.Net.Http.HttpMethod.Get, null, false, true, "Yükleniyor");
        }
    }
}
