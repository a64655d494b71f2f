/*
 * Builds relative request paths for add-in applications and their channel groups by filling Guid
 * ids into fixed templates with string.Format. No value is encoded or checked, and each method is
 * a stateless static call.
 */
using System;

namespace Avail.WebAPI.SDK
{
    public class ApplicationsPaths
    {
        public const string APPLICATIONS = "addinapplications";
        public const string APPLICATION = "addinapplications/{0}";
        public const string APPLICATION_CHANNEL_GROUPS = "addinapplications/{0}/channelgroups";
        public const string APPLICATION_CHANNEL_GROUP = "addinapplications/{0}/channelgroups/{1}";

        public static string GetApplicationsPath()
        {
            return APPLICATIONS;
        }

        public static string GetApplicationPath(Guid appId)
        {
            return string.Format(APPLICATION, appId);
        }

        public static string GetApplicationChannelGroupsPath(Guid appId)
        {
            return string.Format(APPLICATION_CHANNEL_GROUPS, appId);
        }

        /// <summary>
        /// Arguments fill the template in order. appId goes in the first segment and channelGroupId
        /// in the last, both in the default lowercase hyphenated Guid form.
        /// </summary>
        public static string GetApplicationChannelGroupPath(Guid appId, Guid channelGroupId)
        {
            return string.Format(APPLICATION_CHANNEL_GROUP, appId, channelGroupId);
        }

    }
}
