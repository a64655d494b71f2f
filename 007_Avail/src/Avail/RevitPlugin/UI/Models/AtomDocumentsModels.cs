/*
 * Turns objects into XML elements named after one of their attributes, and turns such elements
 * back into objects. On the way out, each item is serialized and its name attribute is moved into
 * the element name. On the way in, each element is copied and the attribute is restored from the
 * name. The copy is then renamed to the type's root element name so XmlSerializer accepts it.
 * XmlTypeExtensions supplies that root name and the namespace.
 */
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Avail.RevitPlugin.UI.Models
{
    public static class XmlKeyValueListHelper
    {
        public static XElement[] SerializeAttributeNameValueList<T>(
            System.Collections.Generic.IEnumerable<T> items,
            string nameAttributeName)
        {
            // Null input gives null, not an empty array.
            if (items == null)
            {
                return null;
            }

            var ns = new XmlSerializerNamespaces();
            // The single empty-prefix entry replaces the serializer's default xsi/xsd
            // declarations, using the type's XmlRoot namespace or none.
            ns.Add("", typeof(T).RootXmlElementNamespace());

            return items
                .Select(p => p.SerializeToXElement(ns))
                .Select(e =>
                {
                    var nameAttr = e.Attribute(nameAttributeName);
                    // The attribute value is XML-encoded into a legal local name, for example
                    // "Wall Height" becomes "Wall_x0020_Height". The namespace is kept.
                    e.Name = e.Name.Namespace + XmlConvert.EncodeLocalName((string)nameAttr);
                    nameAttr.Remove();
                    return e;
                })
                .ToArray();
        }

        public static T[] DeserializeAttributeNameValueList<T>(
            System.Collections.Generic.IEnumerable<XElement> elements,
            string nameAttributeName)
        {
            if (elements == null)
            {
                return null;
            }

            return elements
                .Select(e => new XElement(e))
                .Select(e =>
                {
                    // DecodeName reverses the encoding done during serialization, so
                    // "Wall_x0020_Height" becomes "Wall Height" again.
                    e.Add(new XAttribute(nameAttributeName, XmlConvert.DecodeName(e.Name.LocalName)));
                    // XmlSerializer only accepts the element when its name matches T's root
                    // element name.
                    e.Name = e.Name.Namespace + typeof(T).RootXmlElementName();

                    return e;
                })
                .Select(e => e.Deserialize<T>())
                .ToArray();
        }
    }

    public static class XmlTypeExtensions
    {
        /// <summary>
        /// Uses XmlRoot.ElementName when it is set; otherwise the type's simple name, such as
        /// "Parameter" for a nested class.
        /// </summary>
        public static string RootXmlElementName(this System.Type type)
        {
            var root = type.GetCustomAttribute<XmlRootAttribute>();
            if (root != null && !string.IsNullOrEmpty(root.ElementName))
            {
                return root.ElementName;
            }
            return type.Name;
        }

        /// <summary>
        /// Returns the empty string when XmlRoot is missing or names no namespace.
        /// </summary>
        public static string RootXmlElementNamespace(this System.Type type)
        {
            var root = type.GetCustomAttribute<XmlRootAttribute>();
            if (root != null && !string.IsNullOrEmpty(root.Namespace))
            {
                return root.Namespace;
            }
            return string.Empty;
        }
    }
}
