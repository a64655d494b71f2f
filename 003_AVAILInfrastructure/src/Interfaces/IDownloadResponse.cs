namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Reply to IDownloadRequest; carries the same State so the caller can match replies to
    /// requests.
    /// </summary>
    public interface IDownloadResponse<T>
    {
        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        IContent Content { get; }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        IChannel Channel { get; }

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
