namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Small and large preview for an indexed item.
    /// </summary>
    public class IndexThumbnail : AVAIL.Infrastructure.Interfaces.IIndexThumbnail
    {
        public string SmallPreview { get; set; }
        public string LargePreview { get; set; }
    }
}
