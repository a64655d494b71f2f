/*
 * Reports the XML root element name and namespace a type serializes under, taken from its
 * XmlRootAttribute when set.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

namespace RevitTagGenerator.Extensions
{
    public static class XmlTypeExtensions
    {
        public static string RootXmlElementName(this Type type)
        {
            var root = type.GetCustomAttribute<XmlRootAttribute>();
            if (root != null && !string.IsNullOrEmpty(root.ElementName))
                return root.ElementName;
            // Falls back to the short type name, so a generic type gives a name such as List`1.
            return type.Name;
        }

        public static string RootXmlElementNamespace(this Type type)
        {
            var root = type.GetCustomAttribute<XmlRootAttribute>();
            if (root != null && !string.IsNullOrEmpty(root.Namespace))
                return root.Namespace;
            // A missing namespace comes back as an empty string, not null.
            return string.Empty;
        }
    }
}
