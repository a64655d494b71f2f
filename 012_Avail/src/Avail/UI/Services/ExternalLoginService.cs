using System.Configuration;

namespace Avail.UI.Services
{
    /// <summary>
    /// Sign-in through the organisation's own (ADFS) identity provider: configured when App.config
    /// names the provider's ADFS version ("AdfsVersion", empty when not used).
    /// </summary>
    public static class ExternalLoginService
    {
        private const string ADFS_VERSION = "AdfsVersion";

        public static bool IsConfigured()
        {
            return !string.IsNullOrWhiteSpace(GetAdfsVersion());
        }

        public static string GetAdfsVersion()
        {
            return ConfigurationManager.AppSettings[ADFS_VERSION];
        }
    }
}
