namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Defines download content result.
    /// </summary>
    public interface IDownloadContentResult
    {
        /// <summary>
        /// Gets the host channel.
        /// </summary>
        /// <value>
        /// The host channel.
        /// </value>
        IChannel HostChannel { get; }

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
        /// Gets the authorization result.
        /// </summary>
        /// <value>
        /// The authorization result.
        /// </value>
        IAuthorizationResult AuthorizationResult { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        object State { get; }
    }
}
