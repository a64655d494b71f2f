using System;
using System.IO;
using System.Linq;

namespace Avail.Tests
{
    /// <summary>
    /// An application domain with a configuration file of its own. Under Mono the tests read the
    /// test host's configuration, and settings once read are not refreshed, so code that reads
    /// ConfigurationManager runs in such a domain. Its static state starts fresh too.
    /// </summary>
    internal static class ConfiguredDomain
    {
        /// <summary>
        /// Writes the configuration (when given) to configFile and creates the domain on it.
        /// </summary>
        public static AppDomain Create(string name, string configFile = null, string configuration = null)
        {
            if (configuration != null)
            {
                File.WriteAllText(configFile, configuration);
            }
            return AppDomain.CreateDomain(name, null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile
            });
        }

        /// <summary>
        /// A domain whose configuration holds only the given appSettings, written into folder.
        /// </summary>
        public static AppDomain WithAppSettings(string name, string folder, params (string Key, string Value)[] settings)
        {
            return Create(name, Path.Combine(folder, name + ".config"),
                "<configuration><appSettings>" +
                string.Concat(settings.Select(s => $"<add key=\"{s.Key}\" value=\"{s.Value}\" />")) +
                "</appSettings></configuration>");
        }

        public static T CreateInstance<T>(this AppDomain domain) where T : MarshalByRefObject
        {
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }
    }
}
