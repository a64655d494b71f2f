using AVAIL.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// One page of channel search results with an optional continuation token. The setters are
  /// protected, so values are fixed after construction.
  /// </summary>
  public class ChannelSearchResult : IChannelSearchResult
  {
    /// <summary>
    /// Provides a way to move from one page of results to the next
    ///
    /// If non-null, provides the PagingState (Cassandra continuation token) to be used to retrieve the next page of data.
    ///
    /// If null, then no continuation/no more pages are available for retrieval
    /// </summary>
    public string PagingState { get; protected set; }

    //-------------------------------------------------------------------

    /// <summary>
    /// Creates an instance of ChannelSearchResult and initializes it
    /// </summary>
    /// <param name="page">The page # of the result set represented by this object</param>
    /// <param name="pageSize">The page-size used for this result-set</param>
    /// <param name="resultSize">The number of results in this set</param>
    /// <param name="results">The list of results</param>
    public ChannelSearchResult(int page, int pageSize, int resultSize, IList<IChannel> results)
    {
      // This overload leaves PagingState null, which the summary reads as no further pages.
      Page = page;
      PageSize = pageSize;
      ResultSize = resultSize;
      Results = results;
    }

    //-------------
    /// <summary>
    /// Creates an instance of ChannelSearchResult and initializes it
    /// </summary>
    /// <param name="page">The page # of the result set represented by this object</param>
    /// <param name="pageSize">The page-size used for this result-set</param>
    /// <param name="resultSize">The number of results in this set</param>
    /// <param name="results">The list of results</param>
    /// <param name="pagingState">Provides a pointer to use to get the next page of results</param>
    public ChannelSearchResult(int page, int pageSize, int resultSize, IList<IChannel> results, string pagingState = null)
    {
      // A call with four arguments binds to the other overload, so PagingState is null either way.
      Page = page;
      PageSize = pageSize;
      ResultSize = resultSize;
      Results = results;

      PagingState = pagingState;
    }

    public int Page { get; protected set; }

    public int PageSize { get; protected set; }

    /// <summary>
    /// The number of results in this set, which may differ from PageSize on the last page.
    /// </summary>
    public int ResultSize { get; protected set; }

    public IList<IChannel> Results { get; protected set; }
  }
}
