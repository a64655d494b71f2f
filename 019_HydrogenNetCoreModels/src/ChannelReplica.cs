using System;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// A read-only replica of a channel with synchronization
  /// </summary>
  public class ChannelReplica : DomainModel<Guid>
  {
    #region Properties

    /// <summary>
    /// The the ID of the source channel
    /// </summary>
    public virtual Guid SourceChannelId
    {
      // Content flows from the source channel to the destination.
      get;
      set;
    }

    /// <summary>
    /// The the ID of the destination channel
    /// </summary>
    public virtual Guid DestinationChannelId
    {
      // The channel that holds the read-only copy.
      get;
      set;
    }

    #endregion
  }
}
