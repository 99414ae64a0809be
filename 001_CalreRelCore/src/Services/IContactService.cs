/*
 * Asynchronously fetches a single ContactModel holding contact information.
 */
using CalreRel.Core.Models.Contact;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface IContactService
    {
        Task<ContactModel> GetContactInfo();
    }
}
