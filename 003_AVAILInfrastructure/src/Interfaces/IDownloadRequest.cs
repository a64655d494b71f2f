using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A download request; T is the type of caller state that is passed back unchanged in
    /// IDownloadResponse.
    /// </summary>
    public interface IDownloadRequest<T>
    {
        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        IContent Content { get; }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>
        /// The channels.
        /// </value>
        List<IChannel> Channels { get; }

        /// <summary>
        /// Gets the destination channel.
        /// </summary>
        /// <value>
        /// The destination channel.
        /// </value>
        IChannel DestinationChannel { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        T State { get; }
    }
}
