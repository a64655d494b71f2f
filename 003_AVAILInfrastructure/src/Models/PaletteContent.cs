namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// One item of a palette's content listing (PaletteContentResponse).
    /// </summary>
    public class PaletteContent
    {
        /// <summary>
        /// The id of the content item.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The content's title, shown for the item.
        /// </summary>
        public string Title { get; set; }
    }
}
