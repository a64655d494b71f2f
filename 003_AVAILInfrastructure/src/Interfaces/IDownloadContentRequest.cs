namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Simple interface for describing a request to download content.
    /// </summary>
    public interface IDownloadContentRequest
    {
        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        IContent Content { get; }

        /// <summary>
        /// Gets the target channel.
        /// </summary>
        /// <value>
        /// The target channel.
        /// </value>
        IChannel TargetChannel { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        object State { get; }

        /// <summary>
        /// Gets the id of the request.
        /// </summary>
        /// <value>
        /// The request identifier.
        /// </value>
        string RequestId { get; }
    }
}
