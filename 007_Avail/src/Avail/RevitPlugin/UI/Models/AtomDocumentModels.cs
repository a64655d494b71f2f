/*
 * XML-serializable models for Atom-namespace category and family-type elements. A FamilyType keeps
 * its parameters as a typed array, but XmlSerializer never sees that array. The parameters travel
 * through XmlParameters instead, as loose child elements each named after the parameter's name.
 * XmlKeyValueListHelper does that conversion in both directions.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Avail.RevitPlugin.UI.Models
{
    [XmlType(Namespace = "http://www.w3.org/2005/Atom")]
    public class Category
    {
        [XmlElement("scheme")]
        public string Scheme { get; set; }

        [XmlElement("term")]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://www.w3.org/2005/Atom")]
    public class FamilyType
    {
        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlElement("title")]
        public string Title { get; set; }

        /// <summary>
        /// Ignored by XmlSerializer, so it is read and written only through XmlParameters.
        /// </summary>
        [XmlIgnore]
        public Parameter[] Parameters { get; set; }

        /// <summary>
        /// XmlAnyElement collects every child element that no other member matches, which is how
        /// parameter elements with arbitrary names are read back.
        /// </summary>
        [XmlAnyElement]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public XElement[] XmlParameters
        {
            get
            {
                // Each parameter becomes one element whose name is its Name attribute; for example
                // Name "Width", Value "3" becomes <Width>3</Width>.
                return XmlKeyValueListHelper.SerializeAttributeNameValueList(Parameters, "name");
            }
            set
            {
                // Rebuilds each Parameter from an element's name and text; a null value leaves
                // Parameters null.
                Parameters = XmlKeyValueListHelper.DeserializeAttributeNameValueList<
                    Parameter>(value, "name");
            }
        }

        /// <summary>
        /// One parameter of the type: the element's "name" attribute and its text.
        /// </summary>
        public class Parameter
        {
            [XmlAttribute("name")]
            public string Name { get; set; }

            [XmlText]
            public string Value { get; set; }
        }
    }
}
