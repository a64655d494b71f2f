namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Result of creating content; Data carries extra output whose type depends on Status.
    /// </summary>
    public interface ICreateContentResult
    {
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        CreateContentStatus Status { get; set; }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        IContent Content { get; }

        /// <summary>
        /// Gets the arbitrary data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        object Data { get; }
    }
}
