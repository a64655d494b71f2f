namespace AVAIL.Infrastructure.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Simple response from search all channels.
    /// </summary>
    public interface ICrossChannelSearchResult : IContentSearchResult
    {
        /// <summary>
        /// Gets the file channels.
        /// </summary>
        /// <value>
        /// The file channels.
        /// </value>
        IList<IChannel> Channels { get; }
    }
}
