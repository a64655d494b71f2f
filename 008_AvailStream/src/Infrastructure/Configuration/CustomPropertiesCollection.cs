/*
 * Holds PropertyElement entries from a .NET configuration section as an add/remove/clear map,
 * keyed by key and value together so that entries sharing a key but not a value are kept, and
 * exposes them by index or as a list.
 */
namespace Avail.Stream.Infrastructure.Configuration {
    using System.Configuration;
    using System.Collections.Generic;

    /// <summary>
    /// A strongly typed collection of ConfigurationElement objects.
    /// </summary>
    [ConfigurationCollection( typeof(PropertyElement) )]
    public class CustomPropertiesCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.AddRemoveClearMap;

        protected override ConfigurationElement CreateNewElement() => new PropertyElement();

        protected override object GetElementKey( ConfigurationElement element )
        {
            // Key and value are concatenated, so key "a" with value "bc" and key "ab" with value
            // "c" both give the element key "abc".
            return ( (PropertyElement)element ).Key + ( (PropertyElement)element ).Value;
        }

        public PropertyElement this[int index]
        {
            get => (PropertyElement)BaseGet( index );
            set 
            {
			    // An occupied slot is removed first so the new element takes that same index.
			    if (BaseGet(index) != null)
			    {
				    BaseRemoveAt(index);
			    }
                this.BaseAdd(index, value);
            }
        }

        public List<PropertyElement> ToList()
        {
            var list = new List<PropertyElement>();
			for( int i = 0; i < Count; i++ )
			{
				list.Add( (PropertyElement)BaseGet( i ) );
			}
            return list;
        }

        /// <summary>
        /// Allow duplicate keys in custom properties collection
        /// </summary>
        protected override bool ThrowOnDuplicate => false;
    }
}
