using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// Serializable form of a channel search result with public setters and concrete Channel items.
  /// </summary>
  public class ChannelSearchResultDTO
  {
    /// <summary>
    /// Provides a way to move from one page of results to the next
    ///
    /// If non-null, provides the PagingState (Cassandra continuation token) to be used to retrieve the next page of data.
    ///
    /// If null, then no continuation/no more pages are available for retrieval
    /// </summary>
    public string PagingState { get; set; }

    //-------------------------------------------------------------------
    /// <summary>
    /// Default Constructor
    /// </summary>
    public ChannelSearchResultDTO()
    {
      // Starts with an empty list so a missing result set reads as zero items, not null.
      Results = new List<Channel>();
    }

    //-------------
    public int Page { get; set; }

    public int PageSize { get; set; }

    public int ResultSize { get; set; }

    public List<Channel> Results { get; set; }
  }
}
