/*
 * Asynchronously loads all news items as an enumerable of NewsModel.
 */
using CalreRel.Core.Models.News;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface INewsService
    {
        Task<IEnumerable<NewsModel>> GetAllNews();
    }
}
