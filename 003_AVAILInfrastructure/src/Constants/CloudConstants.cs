/*
 * Holds shared constants for cloud publishing: numbered steps of the publish and virtualize flows,
 * and the labels, key prefixes, provider name and job status strings used with them.
 */
namespace AVAIL.Infrastructure.Constants
{
    /// <summary>
    /// A struct with only const members, so its values are read through the type name and no
    /// instance is needed.
    /// </summary>
    public struct CloudConstants
    {
        /// <summary>
        /// Step numbers run from 1 to 9 with no repeats.
        /// </summary>
        public const int DETAILS_STEP = 1;
        public const int PUSH_CHANGES_STEP = 2;
        public const int PUBLISH_CLOUD_STEP = 3;
        public const int PUBLISH_WAIT = 4;
        public const int PUBLISH_ERROR = 5;
        public const int VIRTUALIZE_CHANNEL_STEP = 6;
        public const int VIRTUALIZE_CONTENT_STEP = 7;
        public const int DELETE_VIRTUALIZE_STEP = 8;
        public const int DELETE_VIRTUALIZE_CONTENT_STEP = 9;

        public const string START = "START";
        public const string PUBLISH = "Content Upload";
        public const string THUMBNAIL = "Thumbnail Upload";
        public const string LARGE = "large";
        /// <summary>
        /// Both prefixes end in a slash, so a name can be appended to them directly.
        /// </summary>
        public const string THUMBNAIL_PREFIX = "Thumbnails/";
        public const string CHANNEL_PREFIX = "Channels/";
        public const string AWS_CLOUD_PROVIDER = "AWS";
        public const string UPLOAD_BEGIN = "Begin Upload";
        public const string JOB_COMPLETE = "Complete";
        public const string JOB_ERROR = "Error";
        public const string JOB_TIMEOUT = "Timeout";
        public const string AVAIL_THUMBNAILS_FOLDER = "avail-thumbnails";
    }
}
