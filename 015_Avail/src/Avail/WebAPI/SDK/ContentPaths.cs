/*
 * Builds relative paths under the content resource for bulk writes, single items, related content,
 * comments, parameters, flags, thumbnails, hashes and uploads. Each method returns a private
 * template as it is or fills it with string.Format. Some methods pass item ids through the
 * Base64UrlEncode extension before they become a path segment, while others insert ids unchanged.
 * bool arguments render as True or False.
 */
using Hydrogen.Net.Core.Extensions;
using System;

namespace Avail.WebAPI.SDK
{
    /// <summary>
    /// Contains the paths for Content requests.
    /// </summary>
    public class ContentPaths
    {
        private const string BULK_ADD_CONTENT = "content/_bulk?remapTags={0}";
        /// <summary>
        /// Holds the same template as BULK_ADD_CONTENT, so both bulk methods return identical paths
        /// for the same remapTags value.
        /// </summary>
        private const string BULK_UPDATE_CONTENT = "content/_bulk?remapTags={0}";
        private const string GET_CONTENT = "content/{0}";
        private const string GET_CONTENT_RELATED_CONTENT = "content/{0}/relatedContent/{1}";
        private const string UPDATE_CONTENT = "content/{0}";
        private const string UPDATE_THUMBNAIL = "content/{0}/thumbnails/{1}";
        private const string CONTENT_CHANNEL_COMMENTS = "content/{0}/channels/{1}/comments";
        /// <summary>
        /// Three placeholders: the encoded item id, then the channel id, then the restricted flag.
        /// </summary>
        private const string CONTENT_CHANNEL_PARAMETERS = "content/{0}/channels/{1}/parameters?restricted={2}";
        private const string CONTENT_PARAMETERS = "content/{0}/parameters";
        private const string CONTENT_BULK_PARAMETERS = "content/parameters";
        private const string CONTENT_FLAGS = "content/{0}/channels/{1}/flags";
        private const string CONTENT_DOWNLOADED = "content/{0}/channels/{1}/downloaded";
        private const string REMOVE_CONTENT_LOCATION = "content/{0}/locations";
        private const string REMOVE_CONTENT_COMMENT = "content/{0}/comments";
        private const string CONTENT_GET_CHANNELS_MY_PLAN = "content/{0}/channels";
        private const string CONTENT_GET_CHANNELS_CHANNEL_IN = "content/{0}/channels/?channelRequestedIn={1}";
        private const string PLAN_S3_UPLOAD_URL = "content/s3_uploadurl";
        private const string ADD_CONTENT_PUBLISHED_CHANNEL = "content/{0}/channels/marketplace";
        private const string ROOT_FOLDER_UPLOAD_ID = "content/rootid";
        private const string CONTENT_AVAIDS = "content/{0}/channels/ids";
        private const string CONTENT_UPDATE_THUMBNAIL = "content/{0}/thumbnail";
        private const string CONTENT_IDS = "content/contentIds";
        private const string GET_CONTENT_HASH = "content/{0}/hash";
        private const string UPDATE_CONTENT_HASH = "content/hash";
        private const string LOG_CHANGES = "content/changes";
        private const string CONTENT_DELETE_VIRTUALIZED_THUMBNAIL = "content/{0}/thumbnails";
        private const string CONTENT_SEARCH = "content/_search";
        private const string RELATED_CONTENT = "content/{0}/relatedContent";
        private const string RELATED_CONTENT_BY_CONTENT_ID = "content/{0}/relatedContent?targetContentId={1}";
        private const string DELETE_RELATED_CONTENT = "content/{0}/relatedContent/{1}";
        private const string CATEGORIES = "content/{0}/categories";

        /// <summary>
        /// Generates the url HTTP post path for a bulk add content request.
        /// </summary>
        /// <returns>Returns the HTTP post path for a bulk add content request.</returns>
        public static string BulkAddContentPath(bool remapTags = true)
        {
            // With the default remapTags the result is content/_bulk?remapTags=True, and passing
            // false gives remapTags=False.
            return string.Format(BULK_ADD_CONTENT, remapTags);
        }

        public static string BulkUpdateContentPath(bool remapTags = true)
        {
            return string.Format(BULK_UPDATE_CONTENT, remapTags);
        }

        public static string GetContentPath(string avaid)
        {
            // The avaid goes through Base64UrlEncode before it fills the single content segment.
            return string.Format(GET_CONTENT, avaid.Base64UrlEncode());
        }

        public static string GetContentPath(string contentId, string relatedContentId)
        {
            // Both ids are encoded, and they fill the segments in argument order: content first,
            // related content second.
            return string.Format(GET_CONTENT_RELATED_CONTENT, contentId.Base64UrlEncode(), relatedContentId.Base64UrlEncode());
        }

        public static string UpdateContentPath(string contentId)
        {
            // Reuses the GET_CONTENT template but inserts contentId unchanged, whereas
            // GetContentPath encodes its argument.
            return string.Format(GET_CONTENT, contentId);
        }

        public static string UpdateThumbnailPath(string contentId, string thumbnailSize)
        {
            // thumbnailSize becomes the last path segment exactly as given.
            return string.Format(UPDATE_THUMBNAIL, contentId, thumbnailSize);
        }

        public static string RelatedContentPath(string contentId)
        {
            return string.Format(RELATED_CONTENT, contentId);
        }

        public static string RelatedContentPath(string contentId, string targetContentId)
        {
            // targetContentId is placed unencoded in the query string after
            // relatedContent?targetContentId=.
            return string.Format(RELATED_CONTENT_BY_CONTENT_ID, contentId, targetContentId);
        }

        public static string RelatedContentCategoriesPath(string contentId)
        {
            return string.Format(CATEGORIES, contentId);
        }

        public static string DeleteRelatedContentPath(string contentId, string targetContentId)
        {
            // Has the same shape as GET_CONTENT_RELATED_CONTENT, but neither id is encoded here.
            return string.Format(DELETE_RELATED_CONTENT, contentId, targetContentId);
        }

        public static string GetContentSearchPath()
        {
            return CONTENT_SEARCH;
        }

        public static string GetCommentsPath(string avaid, string channelId)
        {
            return string.Format(CONTENT_CHANNEL_COMMENTS, avaid.Base64UrlEncode(), channelId);
        }

        public static string AddCommentPath(string avaid, string channelId)
        {
            // Returns exactly the string that GetCommentsPath returns for the same arguments.
            return string.Format(CONTENT_CHANNEL_COMMENTS, avaid.Base64UrlEncode(), channelId);
        }

        public static string GetParametersPath(string avaid)
        {
            return string.Format(CONTENT_PARAMETERS, avaid.Base64UrlEncode());
        }

        public static string GetParametersPath(string avaid, string channelId, bool restricted = false)
        {
            // restricted defaults to false, which gives a path ending in ?restricted=False.
            return string.Format(CONTENT_CHANNEL_PARAMETERS, avaid.Base64UrlEncode(), channelId, restricted);
        }

        public static string AddParametersPath()
        {
            return CONTENT_BULK_PARAMETERS;
        }

        /// <summary>
        /// Generates the url HTTP put path for an UpdateThumbnail content request.
        /// </summary>
        /// <param name="contentId">contentId of the content</param>
        /// <returns>Returns his HTTP put path for an Update content request.</returns>
        public static string UpdateThumbnailsPath(string contentId)
        {
            return string.Format(CONTENT_UPDATE_THUMBNAIL, contentId);
        }

        public static string UpdateParametersPath(string channelId)
        {
            // Fills CONTENT_PARAMETERS with the channel id unchanged, giving
            // content/{channelId}/parameters.
            return string.Format(CONTENT_PARAMETERS, channelId);
        }

        /// <summary>
        /// Generates the url HTTP put path for an DeleteVirtualizedThumnail content request.
        /// </summary>
        /// <param name="contentId">contentId of the content</param>
        /// <returns>Returns his HTTP put path for an Delete Virtualized Thumbnail content request.</returns>
        public static string DeleteVirtualizedThumbnail(string contentId)
        {
            return string.Format(CONTENT_DELETE_VIRTUALIZED_THUMBNAIL, contentId);
        }

        public static string RemoveForAllContentInChannelPath(string channelId)
        {
            // Produces the same string as UpdateParametersPath for the same id.
            return string.Format(CONTENT_PARAMETERS, channelId);
        }

        public static string DeleteParametersPath(string avaid)
        {
            // Returns the same path as the one-argument GetParametersPath for the same avaid.
            return string.Format(CONTENT_PARAMETERS, avaid.Base64UrlEncode());
        }

        public static string AddFlagPath(string avaid, string channelId)
        {
            return string.Format(CONTENT_FLAGS, avaid.Base64UrlEncode(), channelId);
        }

        public static string DeleteFlagPath(string avaid, string channelId)
        {
            // Identical to AddFlagPath for the same arguments.
            return string.Format(CONTENT_FLAGS, avaid.Base64UrlEncode(), channelId);
        }

        public static string ContentDownloadedPath(string channelId, string avaid)
        {
            // Parameters arrive channel first, but the template puts the encoded avaid first. For
            // example, ("c1", a) gives content/{encoded a}/channels/c1/downloaded.
            return string.Format(CONTENT_DOWNLOADED, avaid.Base64UrlEncode(), channelId);
        }

        public static string RemoveContentLocationPath(string avaid)
        {
            return string.Format(REMOVE_CONTENT_LOCATION, avaid.Base64UrlEncode());
        }

        public static string RemoveContentCommentsPath(string avaid)
        {
            return string.Format(REMOVE_CONTENT_COMMENT, avaid.Base64UrlEncode());
        }

        public static string ContentGetChannels(string avaid)
        {
            return string.Format(CONTENT_GET_CHANNELS_MY_PLAN, avaid.Base64UrlEncode());
        }

        public static string ContentGetChannelsViewChannelPath(string avaid, Guid channelId)
        {
            // channelId fills the channelRequestedIn query value in default Guid form, after the
            // encoded avaid segment.
            return string.Format(CONTENT_GET_CHANNELS_CHANNEL_IN, avaid.Base64UrlEncode(), channelId.ToString());
        }

        public static string UpdateContentHash()
        {
            return UPDATE_CONTENT_HASH;
        }

        public static string GenerateS3UploadURL()
        {
            // The template has no placeholders, so string.Format returns it unchanged.
            return string.Format(PLAN_S3_UPLOAD_URL);
        }

        public static string AddContentToPublishedChannel(Guid channelId)
        {
            return string.Format(ADD_CONTENT_PUBLISHED_CHANNEL, channelId);
        }

        public static string GetFileRootFolderId()
        {
            return ROOT_FOLDER_UPLOAD_ID;
        }

        public static string GetContentFromIds(Guid channelId)
        {
            // The channel Guid fills the first segment, giving content/{channelId}/channels/ids.
            return string.Format(CONTENT_AVAIDS, channelId);
        }
        public static string GetContentHash(Guid contentId)
        {
            // The Guid renders in default lowercase hyphenated form, with no Base64Url encoding.
            return string.Format(GET_CONTENT_HASH, contentId);
        }

        public static string LogChanges()
        {
            return LOG_CHANGES;
        }
    }
}
