/*
 * Configuration element holding one key/value string pair, read and written through the base
 * indexer under the attribute names Constants.KEY and Constants.VALUE.
 */
using System.Configuration;

namespace Avail.Stream.Infrastructure.Configuration
{
    public class PropertyElement : ConfigurationElement
    {
        [ConfigurationProperty(Constants.KEY)] public string Key
        {
            get => (string) this[Constants.KEY];
            set => this[Constants.KEY] = value;
        }

        [ConfigurationProperty(Constants.VALUE)] public string Value
        {
            get => (string) this[Constants.VALUE];
            set => this[Constants.VALUE] = value;
        }
    }
}
