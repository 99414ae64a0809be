/*
 * Declares one generic asynchronous call that takes a URL and HTTP method, with optional data, a
 * parameter flag, and switches for loading and connection-problem display.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Rest.Interfaces
{
    public interface IRestClient
    {
        Task<TResult> MakeApiCall<TResult>(string url, HttpMethod method, object data = null, bool isParam = false,
            bool showLoading = true, string showLoadingText = "Yükleniyor", bool showConnectionProblem = true)
            where TResult : class;
    }
}
