namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Cache entry that maps a content identifier and file hash to a local path.
    /// </summary>
    public interface IContentCacheItem
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the SHA256 hash.
        /// </summary>
        /// <value>
        /// The hash.
        /// </value>
        string SHA256Hash { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        string Path { get; set; }
    }
}
