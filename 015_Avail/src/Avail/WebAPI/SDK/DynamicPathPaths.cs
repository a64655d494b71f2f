/*
 * Returns two fixed relative paths, one for dynamic paths and one for their configurations;
 * nothing is formatted or encoded.
 */
namespace Avail.WebAPI.SDK
{
    public class DynamicPathPaths
    {
        public const string DYNAMIC_PATHS = "dynamicpaths";
        public const string DYNAMIC_PATHS_CONFIGURATIONS = "dynamicpaths/configurations";

        public static string GetDynamicPathsPath()
        {
            return DYNAMIC_PATHS;
        }

        public static string GetDynamicPathsConfigPath()
        {
            return DYNAMIC_PATHS_CONFIGURATIONS;
        }
    }
}
