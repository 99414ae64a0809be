/*
 * Fetches the news list from the server, stores it locally, and falls back to the stored list when
 * the HTTP request fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.News;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;

namespace CalreRel.Core.Services.Implementations
{
    public class NewsService : BaseService, INewsService
    {
	    private readonly LiteDbService<NewsModel> _newsDb;

	    public NewsService()
	    {
		    _newsDb = new LiteDbService<NewsModel>();
	    }
        public async Task<IEnumerable<NewsModel>> GetAllNews()
        {
            try
            {
                // There is no IsOnline check here, so being offline shows up only as a
                // FlurlHttpException from this request.
                var result = await Constants.BaseUrl.AppendPathSegment("/news/getallnews")
                    .SetToken()
                    .GetJsonAsync<IEnumerable<NewsModel>>();
                return _newsDb.Upsert(result);
            }
            catch (FlurlHttpException exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await GetAllNews();
                }

                var result = _newsDb.All();
                // A stored list that is empty but not null is returned as it is, so the alert
                // shows only when All() gives null.
                if (result != null)
                {
                    return result;
                }

                UserDialogs.Instance.Alert("Haberler yüklenemedi.");

                return null;
            }
        }
    }
}
