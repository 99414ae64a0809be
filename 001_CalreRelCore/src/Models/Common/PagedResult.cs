using System.Collections.Generic;
using System.Linq;

namespace CalreRel.Core.Models.Common
{
    /// <summary>
    /// One page of a list. NextPage and PreviousPage are page numbers, 0 when there is none.
    /// </summary>
    public class PagedResult<T>
    {
        public PagedResult()
        {
        }

        public PagedResult(IEnumerable<T> items, int page, int pageCount, int recordCount)
        {
            Items = items?.ToList() ?? new List<T>();
            NextPage = page < pageCount ? page + 1 : 0;
            PreviousPage = page > 1 ? page - 1 : 0;
            RecordCount = recordCount;
        }

        public List<T> Items { get; set; } = new List<T>();
        public int NextPage { get; set; }
        public int PreviousPage { get; set; }
        public int RecordCount { get; set; }
    }
}
