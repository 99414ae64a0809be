/*
 * Deletes a user event by id and returns the raw HTTP response.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface IUserEventService
    {
        Task<HttpResponseMessage> DeleteEvent(int eventId);
    }
}
