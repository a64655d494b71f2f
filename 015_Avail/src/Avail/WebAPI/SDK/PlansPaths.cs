/*
 * Builds relative paths for plan resources: keys, groups, flags, users, member invitations, global
 * exclusions, user search and S3 upload helpers. Each method takes an account id as a string and
 * places it in the plan segment unchanged. Only the user-search query is URL-encoded; every other
 * argument is inserted as given.
 */
using Hydrogen.Net.Core.Extensions;
using System;
using System.Web;

namespace Avail.WebAPI.SDK
{
    public class PlansPaths
    {
        public const string PLANS = "plans";
        public const string GET_PLAN = "plans/{0}";
        public const string GET_PLAN_GROUPS = "plans/{0}/groups";
        public const string GET_PLAN_FLAGS = "plans/{0}/flags";
        public const string GET_PLAN_USERS = "plans/{0}/users";
        public const string KEYS_PATH = "plans/{0}/keys";
        public const string SEARCH_PLAN_USERS = "plans/{0}/search?query={1}&isGroupSearch={2}&excludeEveryone={3}";
        public const string PLAN_ADD_MEMBER = "plans/{0}/add_member";
        public const string PLAN_IS_ADDIN_SUBSCRIBED = "plans/{0}/{1}/is_subscribed";
        public const string PLAN_S3_CREDENTIALS = "plans/s3_credentials";
        public const string PLAN_S3_UPLOAD_URL = "plans/s3_uploadurl?bucketName={0}&subFolderKey={1}";
        private const string PLAN_GLOBAL_EXCLUSIONS = "plans/{0}/globalexclusions";


        public static string PlansPath()
        {
            return PLANS;
        }

        /// <summary>
        /// AddKeysPath, DeleteKeysPath and GetKeysPath all return plans/{accountId}/keys, the same
        /// string for the same account id.
        /// </summary>
        public static string AddKeysPath(string accountId)
        {
            return string.Format(KEYS_PATH, accountId);
        }

        public static string DeleteKeysPath(string accountId)
        {
            return string.Format(KEYS_PATH, accountId);
        }

        public static string GetPlansPath(string accountId)
        {
            return string.Format(GET_PLAN, accountId);
        }

        /// <summary>
        /// String.Format and string.Format are the same method, so this behaves like the other
        /// formatters here.
        /// </summary>
        public static string GetFlagConfigurationPath(string accountId)
        {
            return String.Format(GET_PLAN_FLAGS, accountId);
        }

        public static string GetGroupsPath(string accountId)
        {
            return string.Format(GET_PLAN_GROUPS, accountId);
        }

        public static string GetKeysPath(string accountId)
        {
            return string.Format(KEYS_PATH, accountId);
        }

        public static string GetUsersPath(string accountId)
        {
            return String.Format(GET_PLAN_USERS, accountId);
        }

        public static string GetInviteMember(string accountId)
        {
            return string.Format(PLAN_ADD_MEMBER, accountId);
        }

        public static string GetGlobalExclusions(string accountId)
        {
            return string.Format(PLAN_GLOBAL_EXCLUSIONS, accountId);
        }

        public static string SearchPlanUsersPath(string accountId, string query, bool isGroupSearch, bool excludeEveryone)
        {
            // A null query stays null and string.Format renders it as empty. For example, ("a1",
            // "john doe", true, false) gives
            // plans/a1/search?query=john+doe&isGroupSearch=True&excludeEveryone=False.
            if (query != null) query = HttpUtility.UrlEncode(query);
            return String.Format(SEARCH_PLAN_USERS, accountId, query, isGroupSearch, excludeEveryone);
        }

        public static string GetS3Credentials()
        {
            return PLAN_S3_CREDENTIALS;
        }

        public static string GenerateS3UploadURL(string bucketName, string subFolderKey)
        {
            // bucketName and subFolderKey are inserted as given, with no URL encoding, into the
            // two query values.
            return string.Format(PLAN_S3_UPLOAD_URL, bucketName, subFolderKey);
        }
    }
}
