/*
 * Holds one XML-serialized key whose text content and two attributes are kept as raw strings; the
 * list properties re-parse those strings on every read. Setters ignore null or empty input, so
 * each backing field keeps its previous value and starts out empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RevitTagGenerator.Models.Configuration
{
    // XML formatting is very finicky so we need to order the members in our class properly.
    // See https://msdn.microsoft.com/en-us/library/58a18dwa(v=vs.110).aspx

    public class Key
    {
        public Key()
        {
        }

        private string mValueString = string.Empty;
        [XmlText]
        public string ValueString
        {
            get { return mValueString; }
            set
            {
                // Because null and empty are ignored, the field is never null and Value can call
                // Trim without a check.
                if (!string.IsNullOrEmpty(value)) mValueString = value;
            }
        }

        public string Value
        {
            get { return ValueString.Trim(); }
        }


        private string mTranslationString = string.Empty;
        [XmlAttribute(AttributeName = "translations")]
        public string TranslationString
        {
            get { return mTranslationString; }
            set
            {
                if (!string.IsNullOrEmpty(value)) mTranslationString = value;
            }
        }

        public List<string> Translations
        {
            get
            {
                // Splitting an empty string gives one empty entry, so an unset key yields a list
                // holding one ""; "A, b" yields ["a", "b"].
                return (from x in TranslationString.Split(',')
                        select x.Trim().ToLowerInvariant()).ToList();
            }
            set
            {
                // Joining an empty list gives "", which the setter ignores, so the old
                // translations stay.
                TranslationString = string.Join(",", value);
            }
        }

        public List<string> WildcardTranslations
        {
            get
            {
                // From "Door,*DOOR" this returns only "*door".
                return (from x in Translations
                        where x.Contains("*")
                        select x).ToList();
            }
        }

        private string mConditionString = string.Empty;
        [XmlAttribute( AttributeName = "conditions")]
        public string ConditionString
        {
            get { return mConditionString; }
            set
            {
                if (!string.IsNullOrEmpty(value)) mConditionString = value;
            }
        }

        public List<Condition> Conditions
        {
            get
            {
                if (!string.IsNullOrEmpty(ConditionString))
                {
                    var conditions = ConditionString.Split('&');
                    // "a=1&b=2" becomes two Conditions, built from ["a", "1"] and ["b", "2"].
                    return (from x in conditions
                            select new Condition(x.Split('='))
                           ).ToList();
                }
                else return new List<Condition>();
            }
        }
    }
}
