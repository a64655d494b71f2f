/*
 * Produces relative paths for channel groups, for their channels and for their linked
 * applications. Each method either returns a constant or formats Guid ids into one, so calls do
 * not depend on each other.
 */
using System;

namespace Avail.WebAPI.SDK
{
    public class ChannelGroupsPaths
    {
        public const string CHANNEL_GROUPS = "channelgroups";
        public const string CHANNEL_GROUP = "channelgroups/{0}";
        public const string CHANNEL_GROUP_CHANNELS = "channelgroups/{0}/channels";
        public const string CHANNEL_GROUP_CHANNEL = "channelgroups/{0}/channels/{1}";
        public const string CHANNEL_GROUP_APPLICATIONS = "channelgroups/{0}/applications";

        public static string GetChannelGroupsPath()
        {
            return CHANNEL_GROUPS;
        }

        public static string GetChannelGroupPath(Guid groupId)
        {
            return string.Format(CHANNEL_GROUP, groupId);
        }

        public static string GetChannelGroupChannelsPath(Guid groupId)
        {
            return string.Format(CHANNEL_GROUP_CHANNELS, groupId);
        }

        /// <summary>
        /// groupId fills the first placeholder and channelId the second, giving
        /// channelgroups/{group}/channels/{channel} with both Guids in default lowercase hyphenated
        /// form.
        /// </summary>
        public static string GetChannelGroupChannelPath(Guid groupId, Guid channelId)
        {
            return string.Format(CHANNEL_GROUP_CHANNEL, groupId, channelId);
        }

        /// <summary>
        /// Shares the group prefix of the other templates; only the trailing applications segment
        /// differs.
        /// </summary>
        public static string GetChannelGroupApplicationsPath(Guid groupId)
        {
            return string.Format(CHANNEL_GROUP_APPLICATIONS, groupId);
        }
    }
}
