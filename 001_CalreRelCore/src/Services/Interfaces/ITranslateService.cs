/*
 * T looks up one string by key, and GetAll fetches translations in bulk.
 */
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Interfaces
{
    public interface ITranslateService
    {
        Task<string> T(string key);

        Task GetAll();
    }
}
