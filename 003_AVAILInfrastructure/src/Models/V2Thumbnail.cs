namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// Small and large preview strings for a content item.
    /// </summary>
    public class V2Thumbnail
    {
        public string SmallPreview { get; set; }
        public string LargePreview { get; set; }
    }
}
