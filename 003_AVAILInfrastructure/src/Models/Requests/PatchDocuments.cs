/*
 * Payload shapes used in patch values and content results: a channel id, a tag key/value, and
 * paired small and large preview images.
 */
using System;

namespace AVAIL.Infrastructure.Models.Requests
{
    public class ContentChannelPatch
    {
        public Guid Id { get; set; }
    }

    public class ContentTagPatch
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Same shape as ContentImage; this one is the patch payload, while ContentImage appears on
    /// V2Content.
    /// </summary>
    public class ContentPreviewJsonPatch
    {
        public Image LargePreview { get; set; }

        public Image SmallPreview { get; set; }
    }

    public class ContentImage
    {
        public Image LargePreview { get; set; }

        public Image SmallPreview { get; set; }
    }

    public class Image
    {
        public string Value { get; set; }
    }
}
