/*
 * A single asynchronous lookup that returns contact information as a ContactModel.
 */
using System.Threading.Tasks;
using CalreRel.Core.Models.Contact;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IContactService
    {
        Task<ContactModel> GetContactInfo();
    }
}
