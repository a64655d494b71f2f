/*
 * Records that a user follows a channel as three settable Guids: its own Id, the channel's id and
 * the user's id.
 */
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
  public class ChannelFollow : IChannelFollow
  {
    #region Properties

    public virtual Guid Id
    {
      get;
      set;
    }
    public virtual Guid ChannelId
    {
      get;
      set;
    }
    public virtual Guid AvailUserId
    {
      get;
      set;
    }

    #endregion
  }
}
