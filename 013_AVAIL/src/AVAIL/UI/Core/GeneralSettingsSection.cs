namespace AVAIL.UI.Core
{
    /// <summary>
    /// The "GeneralSettings" section of a ConfigFile.
    /// </summary>
    public class GeneralSettingsSection
    {
        /// <summary>
        /// A log4net level name such as "DEBUG" or "INFO"; null when never set.
        /// </summary>
        public string LoggerLevel { get; set; }

        public bool IsExperimental { get; set; }
    }
}
