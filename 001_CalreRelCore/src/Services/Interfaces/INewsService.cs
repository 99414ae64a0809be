/*
 * Fetches every news item as an IEnumerable of NewsModel in one asynchronous call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.News;

namespace CalreRel.Core.Services.Interfaces
{
    public interface INewsService
    {
        Task<IEnumerable<NewsModel>> GetAllNews();
    }
}
