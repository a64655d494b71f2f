namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Gets basic access to link properties.
    /// </summary>
    public interface ILink
    {
        /// <summary>
        /// Gets the channel identifier.
        /// </summary>
        /// <value>
        /// The channel identifier.
        /// </value>
        string ChannelId { get; set; }

        /// <summary>
        /// Gets the knowledge identifier.
        /// </summary>
        /// <value>
        /// The knowledge identifier.
        /// </value>
        string ContentId { get; set; }

        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <value>
        /// The query.
        /// </value>
        string Query { get; set; }
    }
}
