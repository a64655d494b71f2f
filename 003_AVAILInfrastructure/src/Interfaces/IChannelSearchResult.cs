namespace AVAIL.Infrastructure.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// One page of a channel search; PagingState is handed back to fetch the next page.
    /// </summary>
    public interface IChannelSearchResult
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
        IList<IChannel> Results { get; }

        /// <summary>
        /// Gets the size of the result.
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
