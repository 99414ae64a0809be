/*
 * Fetches the full news list with a bodyless GET to one fixed endpoint through the injected
 * IRestClient.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.News;
using CalreRel.Core.Rest.Interfaces;

namespace CalreRel.Core.Services
{
    public class NewsService : INewsService
    {
        private readonly IRestClient _restClient;
        readonly string _allNewsUri = Constants.BaseUrl + "/news/getallnews";

        public NewsService(IRestClient restClient)
        {
            _restClient = restClient;
        }



        /// <summary>
        /// Returns the client's task without awaiting it; the result is typed as
        /// IEnumerable&lt;NewsModel&gt;.
        /// </summary>
        public Task<IEnumerable<NewsModel>> GetAllNews()
        {
            return _restClient.MakeApiCall<IEnumerable<NewsModel>>(_allNewsUri, System.Net.Http.HttpMethod.Get,null,false, true, "Yükleniyor");
        }
    }
}
