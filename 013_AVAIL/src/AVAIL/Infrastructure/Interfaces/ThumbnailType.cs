// ReSharper disable once CheckNamespace
namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Values are explicit so they stay stable when stored or passed as integers.
    /// </summary>
    public enum ThumbnailType
    {
        Icon = 0,
        FastBitmap = 1,
        LargePreview = 2,
        SmallPreview = 3,
        SkipWebProvider = 4,
        LargeSkipWebProvider = 5,
        // The image file itself, at full size.
        Full = 6,

        // Names the desktop UI uses for the same values.
        Normal = FastBitmap,
        SmallPreviewLocal = SkipWebProvider,
        LargePreviewLocal = LargeSkipWebProvider,
    }
}
