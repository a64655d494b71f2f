/*
 * Supplies the fixed relative path for the application configuration endpoint.
 */
namespace Avail.WebAPI.SDK
{
    public class ApplicationConfigurationPaths
    {
        public const string APPLICATION_CONFIGURATION = "applicationconfiguration";

        public static string ApplicationConfigurationPath()
        {
            return APPLICATION_CONFIGURATION;
        }
    }
}
