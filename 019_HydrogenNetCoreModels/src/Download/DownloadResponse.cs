namespace Hydrogen.Net.Core.Models.Download
{
    /// <summary>
    /// Cloud agnostic response from downloading the content to the local machine
    /// </summary>
    /// <typeparam name="T">Type that is filled out by the cloud provider</typeparam>
    public class DownloadResponse<T> : AVAIL.Infrastructure.Interfaces.IDownloadResponse<T>
    {
        /// <summary>
        /// The channel that contains the content
        /// </summary>
        public AVAIL.Infrastructure.Interfaces.IChannel Channel { get; private set; }

        /// <summary>
        /// The content that was downloaded
        /// </summary>
        public AVAIL.Infrastructure.Interfaces.IContent Content { get; private set; }

        /// <summary>
        /// The channel where the downloaded content was copied
        /// </summary>
        public AVAIL.Infrastructure.Interfaces.IChannel DestinationChannel { get; private set; }

        /// <summary>
        /// Provider specific state
        /// </summary>
        public T State { get; private set; }

        /// <summary>
        /// The response names one channel, where the request may hold several. Destination and
        /// state are optional.
        /// </summary>
        public DownloadResponse(AVAIL.Infrastructure.Interfaces.IChannel channel, AVAIL.Infrastructure.Interfaces.IContent content, AVAIL.Infrastructure.Interfaces.IChannel destinationChannel = null, T state = default(T))
        {
            Channel = channel;
            Content = content;
            DestinationChannel = destinationChannel;
            State = state;
        }
    }
}
