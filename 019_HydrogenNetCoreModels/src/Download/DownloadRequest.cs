using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models.Download
{
    /// <summary>
    /// A cloud agnostic download request that contains enough information to download an object
    /// </summary>
    /// <typeparam name="T">Type that is filled out by the cloud provider</typeparam>
    public class DownloadRequest<T> : AVAIL.Infrastructure.Interfaces.IDownloadRequest<T>
    {
        /// <summary>
        /// The channels downloaded content exists in. Multiple channels could contain that content (user and account wide channels)
        /// </summary>
        public List<AVAIL.Infrastructure.Interfaces.IChannel> Channels { get; private set; }

        /// <summary>
        /// The content to download
        /// </summary>
        public AVAIL.Infrastructure.Interfaces.IContent Content { get; private set; }

        /// <summary>
        /// The channel where the downloaded content will be copied
        /// </summary>
        public AVAIL.Infrastructure.Interfaces.IChannel DestinationChannel { get; private set; }

        /// <summary>
        /// Provider specific state
        /// </summary>
        public T State { get; private set; }

        /// <summary>
        /// Only channels and content are required. Destination and state default to null or
        /// default(T).
        /// </summary>
        public DownloadRequest(List<AVAIL.Infrastructure.Interfaces.IChannel> channels, AVAIL.Infrastructure.Interfaces.IContent content, AVAIL.Infrastructure.Interfaces.IChannel destinationChannel = null, T state = default(T))
        {
            Channels = channels;
            Content = content;
            DestinationChannel = destinationChannel;
            State = state;
        }
    }
}
