namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Preview image paths of indexed content, in two sizes.
    /// </summary>
    public interface IIndexThumbnail
    {
        /// <summary>
        /// Gets or sets the large preview.
        /// </summary>
        /// <value>
        /// The large preview.
        /// </value>
        string LargePreview { get; set; }

        /// <summary>
        /// Gets or sets the small preview.
        /// </summary>
        /// <value>
        /// The small preview.
        /// </value>
        string SmallPreview { get; set; }
    }
}
