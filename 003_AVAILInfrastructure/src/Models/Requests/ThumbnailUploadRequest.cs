using System;

namespace AVAIL.Infrastructure.Models.Requests
{
    /// <summary>
    /// Uploads the image file at Path as the content's preview of the given size.
    /// </summary>
    public class ThumbnailUploadRequest
    {
        public Guid ContentId { get; set; }
        public ThumbnailSize Size { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// The member name is the size segment of the upload path.
    /// </summary>
    public enum ThumbnailSize
    {
        SmallPreview,
        LargePreview
    }
}
