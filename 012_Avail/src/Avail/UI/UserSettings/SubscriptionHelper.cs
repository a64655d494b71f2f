/*
 * Reads and edits subscription keys that map names to Guids in two mapped configuration files,
 * each under the "subscriptionSettings" appSettings section. GetSubscriptionConfiguration(false)
 * opens the file the code treats as the machine file, and this is reopened on every call. Passing
 * true opens the file treated as the user file, which is opened once and cached for the whole
 * process. GetSubscriptionState merges the welcome group from the application's own appSettings
 * with the machine keys, then drops every key the user file names. The add, remove and reset
 * methods change only the cached user file and save it at once.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Configuration;
using Environment = AVAIL.Infrastructure.Utility.Environment;

namespace Avail.UI.UserSettings
{
    public class SubscriptionHelper
    {
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.UI.SubscriptionHelper");

        private const string SUBSCRIPTION_SETTINGS = "subscriptionSettings";
        private const string SUBSCRIPTION_CONFIG = "subscriptions.config";
        private const string WELCOME_GROUP_NAME = "WelcomeToAvail";
        private static Configuration mSubscriptionConfiguration = null;
        private static readonly object _lock = new object();
        /// <summary>
        /// Opens the user file on first use and then hands back the same Configuration object.
        /// Every later read or save in this class works on that one object, and the lock covers
        /// only that first open.
        /// </summary>
        protected static Configuration SubscriptionConfiguration
        {
            get
            {
                lock (_lock)
                {
                    if (mSubscriptionConfiguration == null)
                    {
                        mSubscriptionConfiguration = GetSubscriptionConfiguration(true);
                    }
                    return mSubscriptionConfiguration;
                }
            }
        }


        public static Dictionary<string, Guid> GetSubscriptionState()
        {
            var wg = ConfigurationManager.AppSettings.Get(WELCOME_GROUP_NAME);
            var subscriptionState = new Dictionary<string, Guid>();
            // Guid.Parse throws if the WelcomeToAvail app setting is missing or is not a Guid, and
            // then no state is returned at all.
            subscriptionState.Add(WELCOME_GROUP_NAME, Guid.Parse(wg));

            var machineSettings = (AppSettingsSection)GetSubscriptionConfiguration(false).GetSection(SUBSCRIPTION_SETTINGS);
            var userSettings = (AppSettingsSection)SubscriptionConfiguration.GetSection(SUBSCRIPTION_SETTINGS);
            try
            {
                foreach (var key in machineSettings.Settings.AllKeys)
                {
                    Guid g = Guid.Empty;
                    Guid.TryParse(machineSettings.Settings[key].Value, out g);
                    // A machine value that fails to parse is still added, as Guid.Empty. A machine
                    // key named WelcomeToAvail cannot replace the Guid already read from app
                    // settings.
                    if (!subscriptionState.ContainsKey(key))
                    {
                        subscriptionState.Add(key, g);
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                LOG.Info($"No machine subscription configuration found.");
            }
            // This way we know the user's overrides.
            try
            {
                // Each key the user file names is removed from the result, whatever its value. For
                // example, if the machine file has A and B and the user file has B, the result
                // holds WelcomeToAvail and A.
                foreach (var key in userSettings.Settings.AllKeys)
                {
                    Guid g = Guid.Empty;
                    Guid.TryParse(userSettings.Settings[key].Value, out g);
                    if (subscriptionState.ContainsKey(key))
                    {
                        subscriptionState.Remove(key);
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                LOG.Info($"No user subscription configuration found.");
            }

            return subscriptionState;
        }

        public static bool AddValueToSubscriptionConfig(string key, Guid value)
        {
            try
            {
                var settings = (AppSettingsSection)SubscriptionConfiguration.GetSection(SUBSCRIPTION_SETTINGS);
                settings.Settings.Add(key, value.ToString());
                // Minimal mode writes only the properties that changed. Any exception, including a
                // failed cast or a failed save, is logged and returns false.
                SubscriptionConfiguration.Save(ConfigurationSaveMode.Minimal);
            }
            catch (Exception ex)
            {
                LOG.ErrorFormat("Failed to add value to subscription config. ERROR ",ex);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Removes the key from the cached user file and saves it. Any exception is logged and
        /// returns false.
        /// </summary>
        public static bool RemoveKeyFromSubscriptionConfig(string key)
        {
            try
            {
                var settings = (AppSettingsSection)SubscriptionConfiguration.GetSection(SUBSCRIPTION_SETTINGS);
                settings.Settings.Remove(key);
                SubscriptionConfiguration.Save(ConfigurationSaveMode.Minimal);
            }
            catch (Exception ex)
            {
                LOG.ErrorFormat("Failed to remove key to subscription config. ERROR ", ex);
                return false;
            }
            return true;
        }

        public static bool ResetSubscriptionState()
        {
            ConfigurationManager.AppSettings.Get(WELCOME_GROUP_NAME);
            // WelcomeToAvail is always on the removal list, even when the user file does not have
            // it, and it is listed only once.
            var removeKeys = new List<string>() {WELCOME_GROUP_NAME};
            var mySettings = (AppSettingsSection)SubscriptionConfiguration.GetSection(SUBSCRIPTION_SETTINGS);
            try
            {
                foreach (var key in mySettings.Settings.AllKeys)
                {
                    if (!removeKeys.Contains(key))
                    {
                        removeKeys.Add(key);
                    }
                }

                // Each removal saves the file separately, and its bool result is ignored, so this
                // method returns true whenever no exception reaches the catch.
                foreach (var key in removeKeys)
                {
                    RemoveKeyFromSubscriptionConfig(key);
                }

            }
            catch (Exception ex)
            {
                LOG.Info($"No user subscription configuration found.");
            }
            return true;
        }

        public static Configuration GetSubscriptionConfiguration(bool local = false)
        {
            // local=true takes the path from Environment.AvailAppData; false takes it from
            // Environment.CommonDataAvail. Both use the same file name, subscriptions.config.
            var path = local ? Environment.AvailAppData(SUBSCRIPTION_CONFIG) : Environment.CommonDataAvail(SUBSCRIPTION_CONFIG);
         
            ExeConfigurationFileMap configurationFile = new ExeConfigurationFileMap
            {
                ExeConfigFilename = path
            };
            return ConfigurationManager.OpenMappedExeConfiguration(configurationFile, ConfigurationUserLevel.None);
        }

    }
}
