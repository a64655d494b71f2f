/*
 * Reads a configuration section with a required keySpace string and a contactPoints collection of
 * elements keyed by their address attribute. The configuration system builds the collection with
 * CreateNewElement and indexes it with GetElementKey, and callers usually read it through ToList.
 */
using System;
using System.Configuration;

namespace Hydrogen.Net.Web.Repository
{
    public class CassandraConnectionSection : ConfigurationSection
    {
        internal const string KEYSPACE = "keySpace";
        internal const string CONTACTPOINTS = "contactPoints";
        
        [ConfigurationProperty(KEYSPACE, IsRequired = true)]
        public String KeySpace
        { 
            get
            {
                return (String)this[KEYSPACE];
            }
            set
            {
                this[KEYSPACE] = value;
            }
        }

        /// <summary>
        /// IsDefaultCollection is false, so the add, remove and clear elements must sit inside a
        /// contactPoints element rather than directly in the section.
        /// </summary>
        [ConfigurationProperty(CONTACTPOINTS, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(ContactPointCollection),
            AddItemName = "add",
            ClearItemsName = "clear",
            RemoveItemName = "remove")]
        public ContactPointCollection ContactPoints
        {
            get
            {
                return (ContactPointCollection)base[CONTACTPOINTS];
            }
            set
            {
                
            }
        }
    }

    public class ContactPointCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // AddRemoveClearMap lets a config file add, remove or clear contact points,
                // matching entries by their key.
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }

        }
        protected override ConfigurationElement CreateNewElement()
        {
            return new ContactPointElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The address is the key, so a remove element matches a contact point by its address.
            return ((ContactPointElement)element).Address;
        }

        public ContactPointElement this[int index]
        {
            get
            {
                return (ContactPointElement)BaseGet(index);
            }
            set
            {
                // The old element is removed first so that BaseAdd puts the new one in its place.
                // For example, setting index 1 of three entries leaves three entries.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public System.Collections.Generic.List<ContactPointElement> ToList()
        {
            var returnable = new System.Collections.Generic.List<ContactPointElement>();
            // Copies the entries in index order into a new list, so changing the list leaves the
            // collection unchanged.
            for (var i = 0; i < Count; i++)
            {
                returnable.Add((ContactPointElement) BaseGet(i));
            }

            return returnable;
        }
    }

    public class ContactPointElement : ConfigurationElement
    {
        internal const string ADDRESS = "address";
        [ConfigurationProperty(ADDRESS)]
        public String Address
        {
            get
            {
                return (String)this[ADDRESS];
            }
            set
            {
                this[ADDRESS] = value;
            }
        }

        /// <summary>
        /// CreateNewElement uses this parameterless constructor when the section is parsed.
        /// </summary>
        public ContactPointElement()
        {
        }

        public ContactPointElement(String address)
        {
            Address = address;
        }
    }
}
