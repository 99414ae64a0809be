using System.Threading.Tasks;
using System.Net.Http;

namespace CalreRel.Core.Services.Interfaces
{
    /// <summary>
    /// Returns the raw HTTP response of the delete.
    /// </summary>
    public interface IUserEventService
    {
        Task<HttpResponseMessage> DeleteEvent(int eventId);
    }
}
