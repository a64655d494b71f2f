/*
 * Holds one page of content search results together with its paging numbers and an optional paging
 * state; the values are set at construction and only subclasses can change them.
 */
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class ContentSearchResult:IContentSearchResult
    {
        /// <summary>
        /// Calls with four arguments resolve to this overload, which passes a null paging state.
        /// </summary>
        public ContentSearchResult(int page, int pageSize, int resultSize, IList<IContent> results)
            : this(page, pageSize, resultSize, results, null)
        {
        }

        public ContentSearchResult(int page, int pageSize, int resultSize, IList<IContent> results, string pagingState = null)
        {
            Page = page;
            PageSize = pageSize;
            ResultSize = resultSize;
            Results = results;
            PagingState = pagingState;
        }

        public int Page { get; protected set; }

        public int PageSize { get; protected set; }

        public int ResultSize { get; protected set; }

        public IList<IContent> Results { get; protected set; }

        public string PagingState { get; protected set; }

    }
}
