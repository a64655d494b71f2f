/*
 * Reflection helpers that read the sync attributes on an object's type and on its public
 * properties. They decide what is synchronized and which properties reference other synced
 * objects, their properties or collections. They also get a synced object's identifier, serialize
 * a property value and test two change sets for a conflict. Each property check looks the property
 * up by name through GetPublicProperty and scans its attributes, including inherited ones.
 */
namespace Avail.Sync.Utlities
{
    using Avail.Sync.Configuration.Attributes;
    using Avail.Sync.DataStore.RefData;
    using Avail.Sync.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class DataSyncUtilities
    {
        /// <summary>
        /// A conflict exists when a change in mainChanges that is not itself in conflictChanges
        /// shares a Key with some change there. For example, main {k1=a} against conflict {k1=b}
        /// conflicts, while main {k1=a} against an equal {k1=a} does not, because Except removes
        /// equal changes first.
        /// </summary>
        public static bool FindConflict(this HashSet<Change> mainChanges, HashSet<Change> conflictChanges)
        {
            bool hasConflict = false;
            if (mainChanges.Except(conflictChanges).Intersect(conflictChanges, item=>item.Key).Count() > 0)
            {
                hasConflict = true;
            }
            return hasConflict;
        }

        public static bool IsSynchronized(object @object)
        {
            // Passing true also returns inheritable attributes declared on base classes, so a
            // subclass can count as synchronized through its base type.
            foreach (var attribute in @object.GetType().GetCustomAttributes(true))
            {
                if (attribute is SyncObjectAttribute)
                    return true;
            }
            return false;
        }

        public static bool IsPropertySynchronized(object @object, string property)
        {
            // Properties are synchronized by default, and only a SyncIgnoreAttribute opts one out.
            var pi = @object.GetType().GetPublicProperty(property);

            foreach (var attribute in pi.GetCustomAttributes(true))
            {
                if (attribute is SyncIgnoreAttribute)
                    return false;
            }
            return true;
        }

        public static bool IsPropertyObjectReference(object @object, string property)
        {
            var pi = @object.GetType().GetPublicProperty(property);

            foreach (var attribute in pi.GetCustomAttributes(true))
            {
                if (attribute is SyncObjectAttribute)
                    return true;
            }
            return false;
        }

        public static bool IsPropertyObjectPropertyReference(object @object, string property)
        {
            var pi = @object.GetType().GetPublicProperty(property);

            foreach (var attribute in pi.GetCustomAttributes(true))
            {
                if (attribute is SyncObjectPropertyAttribute)
                    return true;
            }
            return false;
        }

        public static bool IsPropertyObjectCollection(object @object, string property)
        {
            var pi = @object.GetType().GetPublicProperty(property);

            foreach (var attribute in pi.GetCustomAttributes(true))
            {
                if (attribute is SyncObjectCollectionAttribute)
                    return true;
            }
            return false;
        }

        public static object GetIdFromObjectReference(object @object)
        {
            foreach (var attribute in @object.GetType().GetCustomAttributes(true))
            {
                if (attribute is SyncObjectAttribute)
                {
                    // The attribute's Identifier names the property that holds the object's ID,
                    // and that property's current value is returned as it is.
                    var mComponentkeyName = ((SyncObjectAttribute)attribute).Identifier;
                    var pi = @object.GetType().GetPublicProperty(mComponentkeyName);
                    return pi.GetValue(@object);
                }
            }

            // A type without SyncObjectAttribute cannot supply an ID, so this throws instead of
            // returning null.
            throw new Exception(String.Format(
                    "Object being Sync'd does not have the SyncObjectAttribute.  Object type {0}",
                    @object.GetType().FullName));
        }

        public static object GetSerializedObject(object entity, string propertyName, object @object)
        {
            // The serializer comes from the attribute on entity's named property, while the value
            // serialized is the separate @object argument.
            var pi = entity.GetType().GetPublicProperty(propertyName);
            foreach (var attribute in pi.GetCustomAttributes(true))
            {
                if (attribute is SyncObjectPropertyAttribute)
                {
                    return ((SyncObjectPropertyAttribute)attribute).Serializer().Serialize(@object);
                }
            }

            throw new ArgumentException("Attempting to Serialize a property without the SyncObjectPropertyAttribute");
        }
    }
}
