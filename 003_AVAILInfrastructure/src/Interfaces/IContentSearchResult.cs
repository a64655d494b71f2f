namespace AVAIL.Infrastructure.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Simple search result class designed to support auto scrolling
    /// </summary>
    public interface IContentSearchResult
    {
        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <value>
        /// The page.
        /// </value>
        int Page { get; }

        /// <summary>
        /// Gets the page size.
        /// </summary>
        /// <value>
        /// The page size.
        /// </value>
        int PageSize { get; }

        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <value>
        /// The results.
        /// </value>
        IList<IContent> Results { get; }

        /// <summary>
        /// Gets the size of the result, this is not the returned size, this
        /// is the result size that would be returned if there were not paging.
        /// </summary>
        /// <value>
        /// The size of the result.
        /// </value>
        int ResultSize { get; }

        /// <summary>
        /// Gets the state of the paging.
        /// </summary>
        /// <value>
        /// The state of the paging.
        /// </value>
        string PagingState { get; }
    }
}
