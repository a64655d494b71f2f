/*
 * Exposes the "stream" configuration section as a lazily created singleton with a required
 * username and password, an optional server Guid and a collection of custom properties. Instance
 * loads the section from the application config on first access, and later reads return that same
 * object. Save writes only ServerId back to the executable's config file and refreshes the
 * section, so later GetSection calls re-read it while Instance keeps returning the object it
 * created first.
 */
using System;
using System.Configuration;
using System.IO;
using Common.Logging;

namespace Avail.Stream.Infrastructure.Configuration
{
    public sealed class StreamConfigurationSectionHandler : ConfigurationSection
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.Stream.Infrastructure");

        /// <summary>
        /// Private, so code outside the class reaches the section through Instance.
        /// </summary>
        private StreamConfigurationSectionHandler()
        {
        }

        /// <summary>
        /// Lazy in its default mode runs Initialize at most once even under concurrent first
        /// access; if the section is missing or of another type, the cached value is null.
        /// </summary>
        private static volatile Lazy<StreamConfigurationSectionHandler> mInstance =
            new Lazy<StreamConfigurationSectionHandler>(Initialize);

        private static object mLocker = new object();

        private static StreamConfigurationSectionHandler Initialize()
        {
            return ConfigurationManager.GetSection("stream") as StreamConfigurationSectionHandler;
        }

        [ConfigurationProperty(Constants.USERNAME, IsRequired = true)] public string UserName
        {
            get => (string) this[Constants.USERNAME];
            set => this[Constants.USERNAME] = value;
        }

        [ConfigurationProperty(Constants.PASSWORD, IsRequired = true)] public string Password
        {
            get => (string) this[Constants.PASSWORD];
            set => this[Constants.PASSWORD] = value;
        }

        [ConfigurationProperty(Constants.SERVER_ID, IsRequired = false)] public Guid ServerId
        {
            get => (Guid) this[Constants.SERVER_ID];
            set => this[Constants.SERVER_ID] = value;
        }

        /// <summary>
        /// In the config file, items appear as add, remove and clear child elements of the
        /// customProperties element.
        /// </summary>
        [ConfigurationProperty(Constants.CUSTOM_PROPERTIES, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(CustomPropertiesCollection), AddItemName = "add", ClearItemsName = "clear",
            RemoveItemName = "remove")]
        public CustomPropertiesCollection CustomProperties
        {
            get => (CustomPropertiesCollection) this[Constants.CUSTOM_PROPERTIES];
            set { }
        }

        public static StreamConfigurationSectionHandler Instance => mInstance.Value;

        public void Save()
        {
            try
            {
                // Opens the executable's config file as a separate object; changes go to its
                // section, not to this in-memory instance.
                var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var sectionHandler = config.GetSection(Constants.STREAM_SECTION) as StreamConfigurationSectionHandler;
                // Only ServerId is copied, so no other property of this instance is written.
                sectionHandler.ServerId = ServerId;
                config.Save(ConfigurationSaveMode.Modified);
                // Makes the next ConfigurationManager.GetSection read the saved file again.
                ConfigurationManager.RefreshSection(sectionHandler.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException ex)
            {
                // The error is logged by message and not rethrown, so callers are not told that
                // the save failed.
                LOG.ErrorFormat("Error writing app settings {0}", ex.Message);
            }
        }

        /// <summary>
        /// Returning false lets properties be set at runtime; sections from
        /// ConfigurationManager.GetSection otherwise report read-only and reject writes.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
