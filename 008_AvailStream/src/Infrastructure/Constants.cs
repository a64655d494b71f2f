/*
 * Shared names for the "stream" configuration section and its attributes, plus integer codes for
 * path checks.
 */
namespace Avail.Stream.Infrastructure
{
    public static class Constants
    {
        public const string USERNAME = "username";
        public const string PASSWORD = "password";
        public const string SERVER_ID = "serverId";
        public const string CUSTOM_PROPERTIES = "customProperties";
        public const string STREAM_SECTION = "stream";
        public const string KEY = "key";
        public const string VALUE = "value";

        /// <summary>
        /// Path codes: zero marks a valid path, and the others a local path, an invalid DFS path or
        /// an invalid DFS namespace.
        /// </summary>
        public const int VALID_PATH = 0;
        public const int LOCAL_PATH = 1;
        public const int INVALID_DFS_PATH = 2;
        public const int INVALID_DFS_NAMESPACE = 3;
    }
}
