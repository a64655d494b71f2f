using Hydrogen.Net.Core.Extensions;
using System;
using System.Web;

namespace Avail.WebAPI.SDK
{
    /// <summary>
    /// Contains the paths for Channel requests.
    /// </summary>
    public class ChannelPaths
    {
        /// <summary>
        /// The {n} placeholders are filled in by string.Format in the methods below. Query values
        /// are inserted as given unless a method encodes them first.
        /// </summary>
        public const string CHANNELS = "channels";
        public const string PUBLISH_CHANNEL = "channels/{0}/publish";
        public const string CHANNEL_PARAMETERS = "channels/{0}/parameters";
        public const string CHANNELS_SINGLE = "channels/{0}";
        public const string CHANNELS_SUBSCRIBED = "channels/subscribed";
        /// <summary>
        /// A null pagingState is formatted as an empty value, so the request ends with
        /// "pagingState=".
        /// </summary>
        public const string GET_MARKETPLACE_CHANNELS_RESULT = "channels/marketplace/?page={0}&count={1}&pagingState={2}";
        public const string GET_SHARE_CHANNEL_RESULT = "channels/shared/?page={0}&count={1}&pagingState={2}";
        public const string CHANNEL_CREATOR = "channels/creator/{0}";
        public const string CHANNEL_CLAIMS = "channels/{0}/claims";
        public const string GET_CONTENT = "channels/{0}?page={1}&count={2}";
        public const string GET_CONTENT_RESULT = "channels/{0}/content/search?query={1}&page={2}&count={3}&pagingState={4}";
        public const string GET_CONTENT_RESULT_TAG_SEARCH = "channels/{0}/content/search?page={1}&count={2}";
        public const string GET_CONTENT_RESULT_TAG_TEXT_SEARCH = "channels/{0}/search?page={1}&count={2}&query={3}";
        public const string GET_CONTENT_SCROLL_RESULT = "channels/{0}/content/scroll?query={1}&page={2}&count={3}&pagingState={4}";
        /// <summary>
        /// A bool formats as "True" or "False", so the query carries restricted=True or
        /// restricted=False.
        /// </summary>
        public const string GET_PARAMETERS = "channels/{0}/parameters?restricted={1}";
        public const string GET_CONTENT_PARAMETERS = "channels/{0}/content/{1}/parameters?restricted={2}";
        public const string GET_DOWNLOAD_URI = "channels/{0}/content/{1}/downloaduri";
        public const string RECENT_USERS = "channels/recentusers";
        public const string CHANNELS_SHARED_USERS = "channels/{0}/sharedusers";
        public const string CHANNELS_SUBSCRIBE = "channels/{0}/?subscribe={1}";
        public const string COPY_CONTENT = "channels/{0}/copy/{1}";
        public const string MOVE_CONTENT = "channels/{0}/move/{1}";
        public const string REMOVE_CONTENT = "channels/{0}/content";
        public const string REMOVE_CONTENT_SINGLE = "channels/{0}/content/{1}";
        public const string SUBSCRIBE_CHANNEL_GROUP = "channels/group/{0}/subscribe";
        public const string GET_FLAG_CONFIGURATIONS = "channels/{0}/flags";
        public const string UNLOCK_CHANNEL = "channels/{0}/unlock";
        public const string SYNC_ACTIVE = "channels/synchronizations";
        public const string GET_SINGLE_MARKETPLACE_CHANNEL = "channels/{0}/marketplace";
        /// <summary>
        /// This path is not under "channels"; it searches across channels, and an application id
        /// can be appended to it.
        /// </summary>
        public const string CROSS_CHANNEL_SEARCH_PATH = "search?page={0}&count={1}&query={2}";
        public const string GET_CLOUD_INFO = "channels/{0}/cloudinfo/{1}";
        public const string UPDATE_PREVIEW_IMAGE = "channels/{0}/updatepreview";
        public const string DELETE_VIRTUALIZED_THUMBNAILS = "channels/{0}/content/thumbnails";
        public const string GET_CONNECTOR = "channels/connector/{0}";

        public const string PUBLISH_CHANGE = "channels/{0}/change";
        public const string GET_CHANNEL_CHANGES = "channels/{0}/changeitems?skip={1}&count={2}";
        public const string PUBLISH_CHANGES = "channels/{0}/publishchanges";


        // Search results would be different in productions since the channel could have multiple copies of same AVAID.
        public const string CHANNEL_CONTENT_SEARCH_PATH = "channels/{0}/content/_search?page={1}&pageSize={2}&query={3}&includeTags={4}";
        public const string CHANNEL_CONTENT_SCROLL_PATH = "channels/{0}/content/_scroll?page={1}&pageSize={2}&query={3}&pagingState={4}";


        /// <summary>
        /// Generates the url HTTP post path for a create channel request.
        /// </summary>
        /// <returns>Returns his HTTP post path for a create channel request.</returns>
        public static string CreateChannelPath()
        {
            return CHANNELS;
        }

        /// <summary>
        /// Generates the url HTTP post path for publishing a new channel
        /// </summary>
        /// <param name="channelId">channelId of the channel</param>
        /// <returns>Returns his HTTP post path for a create channel request.</returns>
        public static string CreatePublishedChannelPath(string channelId)
        {
            return string.Format(PUBLISH_CHANNEL, channelId);
        }

        /// <summary>
        /// Generates the url HTTP put path for an Update channel request.
        /// </summary>
        /// <param name="channelId">channelId of the channel</param>
        /// <returns>Returns his HTTP put path for an Update channel request.</returns>
        public static string UpdateChannelPath(string channelId)
        {
            // Update, delete and get share the same CHANNELS_SINGLE path; the HTTP method tells
            // them apart.
            return string.Format(CHANNELS_SINGLE, channelId);
        }

        public static string GetChannelChangeLogPath(string channelId, int skip, int count)
        {
            return string.Format(GET_CHANNEL_CHANGES, channelId, skip, count);
        }

        public static string GetChannelPublishChangesPath(string channelId)
        {
            return string.Format(PUBLISH_CHANGES, channelId);
        }

        public static string GetChannelPublishChangePath(string channelId)
        {
            return string.Format(PUBLISH_CHANGE, channelId);
        }

        /// <summary>
        /// Generates the url HTTP delete path for a delete channel request.
        /// </summary>
        /// <param name="channelId">channelId of the channel</param>
        /// <returns>Returns the HTTP delete path for a delete channel request.</returns>
        public static string DeleteChannelPath(string channelId)
        {
            return string.Format(CHANNELS_SINGLE, channelId);
        }

        /// <summary>
        /// Generates the url HTTP get path for a get all channels request.
        /// </summary>
        /// <returns>Returns the HTTP get path for a get all channels request.</returns>
        public static string GetAllPath()
        {
            return CHANNELS;
        }

        /// <summary>
        /// Generates the url HTTP get path for a get all channels subscribed by the user request.
        /// </summary>
        /// <returns>Returns the HTTP get path for a get all channels subscribed by the user request.</returns>
        public static string GetAllSubscribedPath()
        {
            return CHANNELS_SUBSCRIBED;
        }

        /// <summary>
        /// Generates the url HTTP get path for a get all global channels request.
        /// </summary>
        /// <returns>Returns the HTTP get path for a get all global channels request.</returns>
        public static string GetGlobalChannelResultPath(int page, int pageSize, string pagingState)
        {
            // Example: page 2, pageSize 20, null state gives
            // "channels/marketplace/?page=2&count=20&pagingState=".
            return string.Format(GET_MARKETPLACE_CHANNELS_RESULT, page, pageSize, HttpUtility.UrlEncode(pagingState));
        }

        public static string GetShareChannelResultPath(int page, int pageSize, string pagingState)
        {
            return string.Format(GET_SHARE_CHANNEL_RESULT, page, pageSize, HttpUtility.UrlEncode(pagingState));
        }

        public static string GetChannelPath(string channelId)
        {
            return string.Format(CHANNELS_SINGLE, channelId);
        }

        public static string GetChannelCreatorNamePath(string creatorUserId)
        {
            return string.Format(CHANNEL_CREATOR, creatorUserId);
        }

        public static string GetChannelClaimsPath(string channelId)
        {
            return string.Format(CHANNEL_CLAIMS, channelId);
        }

        public static string GetContentPath(string channelId, int page, int pageSize)
        {
            return string.Format(GET_CONTENT, channelId, page, pageSize);
        }

        public static string GetContentResultPath(string channelId, string query, int page, int pageSize, string pagingState)
        {
            // The query is URL-encoded so reserved characters such as & or = cannot split the
            // query string; a null query is left empty.
            if (query != null) query = HttpUtility.UrlEncode(query);
            return string.Format(GET_CONTENT_RESULT, channelId, query, page, pageSize, HttpUtility.UrlEncode(pagingState));
        }

        public static string GetContentResultTagSearchPath(string channelId, int page, int pageSize)
        {
            return string.Format(GET_CONTENT_RESULT_TAG_SEARCH, channelId, page, pageSize);
        }

        public static string GetContentResultTagTextSearchPath(string channelId, int page, int pageSize, string query)
        {
            // The query is URL-encoded like the other search paths; a null query is left empty.
            if (query != null) query = HttpUtility.UrlEncode(query);
            return string.Format(GET_CONTENT_RESULT_TAG_TEXT_SEARCH, channelId, page, pageSize, query);
        }

        public static string GetContentResultScrollPath(string channelId, string query, int page, int pageSize, string pagingState)
        {
            if (query != null) query = HttpUtility.UrlEncode(query);
            return string.Format(GET_CONTENT_SCROLL_RESULT, channelId, query, page, pageSize, HttpUtility.UrlEncode(pagingState));
        }

        /// <summary>
        /// Generates the url HTTP post path for a cross channel search request.
        /// </summary>
        /// <param name="query">Search query</param>
        /// <param name="page">Current page</param>
        /// <param name="pageSize">Amount of items to display per page</param>
        /// <param name="appId">Id of application to search within(Optional)</param>
        /// <returns>Returns his HTTP post path for a cross channel search request.</returns>
        public static string GetCrossChannelResultPath(string query, int page, int pageSize, Guid? appId = null)
        {
            if (query != null) query = HttpUtility.UrlEncode(query);
            var path = string.Format(CROSS_CHANNEL_SEARCH_PATH, page, pageSize, query);

            if (appId != null)
            {
                // appId is appended as an extra parameter only when present; the Guid is formatted
                // in its default hyphenated form.
                path += string.Format("&appid={0}", appId);
            }

            return path;
        }

        /// <summary>
        /// Generates the url HTTP post path for a channel content search request.
        /// </summary>
        /// <param name="channelId">channel ID</param>
        /// <param name="query">Search query</param>
        /// <param name="page">Current page</param>
        /// <param name="pageSize">Amount of items to display per page</param>
        /// <param name="includeTags">Whether tags are included</param>
        /// <returns>Returns his HTTP post path for a channel content search request.</returns>
        public static string GetChannelContentSearchPath(string channelId, string query, int page, int pageSize, bool includeTags = true)
        {
            // The query is URL-encoded here, and includeTags formats as "True" or "False".
            if (query != null) query = HttpUtility.UrlEncode(query);
            return string.Format(CHANNEL_CONTENT_SEARCH_PATH, channelId, page, pageSize, query, includeTags);
        }

        /// <summary>
        /// Generates the url HTTP post path for a channel content scroll request.
        /// </summary>
        /// <param name="channelId">channel ID</param>
        /// <param name="query">Search query</param>
        /// <param name="page">Current page</param>
        /// <param name="pageSize">Amount of items to display per page</param>
        /// <param name="pagingState">Paging state of the previous page</param>
        /// <returns>Returns his HTTP post path for a channel content scroll request.</returns>
        public static string GetChannelContentScrollPath(string channelId, string query, int page, int pageSize, string pagingState)
        {
            // Both the query and pagingState are URL-encoded before formatting.
            if (query != null) query = HttpUtility.UrlEncode(query);
            if (pagingState != null) pagingState = HttpUtility.UrlEncode(pagingState);
            return string.Format(CHANNEL_CONTENT_SCROLL_PATH, channelId, page, pageSize, query, pagingState);
        }

        public static string GetParametersPath(string channelId)
        {
            // Same as GetParametersRestrictedPath with restricted set to false.
            return GetParametersRestrictedPath(channelId, false);
        }

        public static string GetParametersRestrictedPath(string channelId, bool restricted = false)
        {
            return string.Format(GET_PARAMETERS, channelId, restricted);
        }

        public static string GetContentParametersPath(string channelId, string avaid, bool restricted = false)
        {
            // The avaid is Base64Url-encoded so it can sit in a single path segment; a null avaid
            // is passed straight to that encoder.
            return string.Format(GET_CONTENT_PARAMETERS, channelId, avaid.Base64UrlEncode(), restricted);
        }

        public static string GetRecentUsersPath()
        {
            return RECENT_USERS;
        }

        public static string GetSharedUsersPath(string channelId)
        {
            return string.Format(CHANNELS_SHARED_USERS, channelId);
        }

        public static string SetChannelIsSubscribedPath(string channelId, bool isSubscribed)
        {
            // Example: isSubscribed true gives "channels/{id}/?subscribe=True".
            return string.Format(CHANNELS_SUBSCRIBE, channelId, isSubscribed);
        }

        public static string CopyContentPath(Guid sourceId, Guid destinationId)
        {
            return string.Format(COPY_CONTENT, sourceId, destinationId);
        }

        public static string MoveContentPath(Guid sourceId, Guid destinationId)
        {
            return string.Format(MOVE_CONTENT, sourceId, destinationId);
        }

        public static string RemoveContentPath(Guid channelId)
        {
            return string.Format(REMOVE_CONTENT, channelId);
        }

        public static string RemoveContentPath(Guid channelId, string avaid)
        {
            // This overload targets one item by its encoded avaid; the other overload targets the
            // channel's content as a whole.
            return string.Format(REMOVE_CONTENT_SINGLE, channelId, avaid.Base64UrlEncode());
        }

        /// <summary>
        /// Generates the url HTTP delete path for a delete channel parameter for all content in a channel.
        /// </summary>
        /// <param name="channelId">channelId of the channel</param>
        /// <returns>Returns the HTTP delete path.</returns>
        public static string DeleteParameterForAllContentInChannelPath(string channelId)
        {
            return string.Format(CHANNEL_PARAMETERS, channelId);
        }

        public static string GetDownloadUriPath(Guid channelId, string avaid)
        {
            var downloadPath = string.Format(GET_DOWNLOAD_URI, channelId, avaid.Base64UrlEncode());
            return downloadPath;
        }

        public static string SubscribeChannelGroupPath(Guid channelGroupId)
        {
            return string.Format(SUBSCRIBE_CHANNEL_GROUP, channelGroupId);
        }

        public static string GetChannelFlagConfigurationsPath(Guid channelId)
        {
            return string.Format(GET_FLAG_CONFIGURATIONS, channelId);
        }

        public static string GetChannelFlagConfigurationsPath(string channelId)
        {
            return string.Format(GET_FLAG_CONFIGURATIONS, channelId);
        }

        public static string GetUnlockChannelPath(Guid channelId)
        {
            return string.Format(UNLOCK_CHANNEL, channelId);
        }

        public static string GetActiveSequencesPath()
        {
            return SYNC_ACTIVE;
        }

        public static string GetSingleGlobalChannel(Guid channelId)
        {
            return string.Format(GET_SINGLE_MARKETPLACE_CHANNEL, channelId);
        }

        public static string GetThumbnailCloudInfo(Guid accountId, Guid channelId)
        {
            // The channel id fills the channel segment, as in every "channels/{0}" path, and the
            // account id the last one.
            return string.Format(GET_CLOUD_INFO, channelId, accountId);
        }

        public static string UpdateChannelPreviewPath(string channelId)
        {
            return string.Format(UPDATE_PREVIEW_IMAGE, channelId);
        }

        public static string DeleteVirtualizedThumbnailsPath(string channelId)
        {
            return string.Format(DELETE_VIRTUALIZED_THUMBNAILS, channelId);
        }

        public static string GetConnectorPath(Guid connectorId)
        {
            return string.Format(GET_CONNECTOR, connectorId.ToString());
        }
    }
}
