/*
 * Holds one remembered search: a string id, when it ran, the query text, and the channel's name
 * and Guid. The constructor sets nothing.
 */
using System;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
  public class RecentSearch : IRecentSearch
  {
    #region Properties

    public String Id { get; set; }
    public DateTime Date { get; set; }
    public String Query { get; set; }
    public String ChannelName { get; set; }
    public Guid ChannelId { get; set; }

    #endregion

    #region Constructor

    public RecentSearch()
    {
    }

    #endregion
  }
}
