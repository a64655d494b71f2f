using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RevitTagGenerator.Extensions;

namespace RevitTagGenerator.Helpers
{
    /// <summary>
    /// Helps de/serializing list-style key-value pairs where each key is an attribute-only value and unique.
    /// <remarks>
    /// The closest thing to a Dictionary<attributeName:string, attributeValue:string> using XmlSerializer.
    /// See e.g. the following description on MSDN: https://msdn.microsoft.com/en-us/library/3zkz6e1d(v=vs.110).aspx
    /// A hack is described at https://stackoverflow.com/a/3258327 for the single-dictionary properties case,
    /// but the real trick here is to remove the attribute-only value name attribute when deserializing and re-add it when serializing.
    /// </remarks>
    /// </summary>
    public static class XmlKeyValueListHelper
    {
        /// <summary>
        /// Converts the given items to XElements, removing the given attribute name attribute, and encoding its value as the element name.
        /// </summary>
        /// <typeparam name="T">The object whose members will each get their own elements.</typeparam>
        /// <param name="items">The object instances to serialize as elements.</param>
        /// <param name="nameAttributeName">The name of the attribute of the type T that will be the "dictionary key".</param>
        /// <returns></returns>
        public static XElement[] SerializeAttributeNameValueList<T>(IEnumerable<T> items, string nameAttributeName)
        {
            // Null input gives null, not an empty array. Callers must handle both.
            if (items == null) return null;

            var ns = new XmlSerializerNamespaces();
            // Replace the root (e.g. "ArrayOfExtAttrDefPair") namespace with the default to prevent adding the "ns0:" prefix.
            ns.Add("", typeof(T).RootXmlElementNamespace());

            // Since OrderedDictionaries aren't simple to use with deserializers, we take a slightly hacky approach,
            // since our items are simple and unique and we don't change element names dynamically, and we need a List for IEnumberable anyway.
            // First serialize the object with its path as its Name attribute.
            var xList = items.Select(p => p.SerializeToXElement(ns)).Select(
                e =>
                {
                    // Extract the Name attribute from the Transform element and store it in the element name
                    var nameAttribute = e.Attribute(nameAttributeName);
                    // (1) Re-add the namespace we ditched since we'll need it when we put the element in another XDocument.
                    e.Name = e.Name.Namespace + XmlConvert.EncodeLocalName((string)nameAttribute);
                    // (2) Remove the Name attribute from the element
                    nameAttribute.Remove();
                    return e;
                }
            );
            return xList.ToArray();
        }


        /// <summary>
        /// Converts the given XElements from a list-style key-value collection where keys are unique attribute-only union value type.
        /// </summary>
        /// <typeparam name="T">The object whose members will each get their own elements.</typeparam>
        /// <param name="elements">The object instances to serialize as elements.</param>
        /// <param name="nameAttributeName">The name of the attribute of the type T that will be the "dictionary key".</param>
        /// <returns></returns>
        public static T[] DeserializeAttributeNameValueList<T>(IEnumerable<XElement> elements, string nameAttributeName)
        {
            if (elements == null) return null;

            // Copying each element leaves the caller's elements unchanged when the attribute is
            // added and the element renamed.
            var objects = elements.Select(e => new XElement(e))
                .Select(e =>
                {
                    // Recreate the Name attribute removed when serializing.
                    e.Add(new XAttribute(nameAttributeName, XmlConvert.DecodeName(e.Name.LocalName)));
                    // Remove the encoded Name element (pair element).
                    e.Name = e.Name.Namespace + typeof(T).RootXmlElementName();
                    return e;
                })
                .Select(e => e.Deserialize<T>());
            // Deserialization runs here, so errors for any element surface from this call.
            return objects.ToArray();
        }
    }
}
