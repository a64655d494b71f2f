/*
 * Converts objects to and from LINQ to XML elements through XmlSerializer. Serializing writes into
 * a fresh XDocument and returns its detached root. Deserializing reads any XContainer and yields
 * default(T) when the result is not a T.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RevitTagGenerator.Extensions
{
    public static class XObjectExtensions
    {
        public static XElement SerializeToXElement<T>(this T obj)
        {
            // Mapping an empty prefix to an empty namespace keeps the serializer from emitting its
            // standard xsi and xsd declarations.
            return SerializeToXElement(obj, null, NoStandardXmlNamespaces());
        }
        public static XElement SerializeToXElement<T>(this T obj, XmlSerializerNamespaces ns)
        {
            return SerializeToXElement(obj, null, ns);
        }

        public static XElement SerializeToXElement<T>(this T obj, XmlSerializer serializer, XmlSerializerNamespaces ns)
        {
            var doc = new XDocument();
            using (var writer = doc.CreateWriter())
                (serializer ?? new XmlSerializer(obj.GetType())).Serialize(writer, obj, ns);

            var element = doc.Root;
            element?.Remove(); // otherwise will fail adding same element to different parent which already have it.

            return element;
        }

        public static T Deserialize<T>(this XContainer element)
        {
            return Deserialize<T>(element, new XmlSerializer(typeof(T)));
        }

        public static T Deserialize<T>(this XContainer element, XmlSerializer serializer)
        {
            using (var reader = element.CreateReader())
            {
                var obj = serializer.Deserialize(reader);
                // A null result also fails this test and falls through to default(T).
                if (obj is T)
                {
                    return (T) obj;
                }
            }
            return default(T);
        }

        private static XmlSerializerNamespaces NoStandardXmlNamespaces()
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            return ns;
        }
    }
}
