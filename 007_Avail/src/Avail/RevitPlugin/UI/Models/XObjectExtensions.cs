/*
 * Turns objects into detached XElements and back with XmlSerializer. XmlKeyValueListHelper uses
 * both directions for its name-keyed elements.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Avail.RevitPlugin.UI.Models
{
    public static class XObjectExtensions
    {
        /// <summary>
        /// An empty prefix mapped to an empty namespace stops XmlSerializer from writing its
        /// default xsi and xsd declarations.
        /// </summary>
        private static XmlSerializerNamespaces NoStandardXmlNamespaces()
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            return ns;
        }

        public static XElement SerializeToXElement<T>(this T obj)
        {
            return obj.SerializeToXElement(null, NoStandardXmlNamespaces());
        }

        public static XElement SerializeToXElement<T>(this T obj, XmlSerializerNamespaces ns)
        {
            return obj.SerializeToXElement(null, ns);
        }

        public static XElement SerializeToXElement<T>(this T obj, XmlSerializer serializer, XmlSerializerNamespaces ns)
        {
            var doc = new XDocument();
            using (var writer = doc.CreateWriter())
            {
                (serializer ?? new XmlSerializer(obj.GetType())).Serialize(writer, obj, ns);
            }
            var result = doc.Root;
            // Detaching the root from the temporary document gives an element with no parent.
            result?.Remove();
            return result;
        }

        public static T Deserialize<T>(this XContainer element)
        {
            return element.Deserialize<T>(new XmlSerializer(typeof(T)));
        }

        public static T Deserialize<T>(this XContainer element, XmlSerializer serializer)
        {
            using (var reader = element.CreateReader())
            {
                var obj = serializer.Deserialize(reader);
                // Returns default(T) when the result is not a T.
                if (obj is T pItem)
                {
                    return pItem;
                }
            }
            return default(T);
        }
    }
}
