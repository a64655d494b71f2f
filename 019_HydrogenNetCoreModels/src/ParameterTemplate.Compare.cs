/*
 * Value equality for ParameterTemplate that compares only the item lists and ignores IsAll.
 * Equals, GetHashCode and both operators route through the typed Equals, so the list order never
 * matters.
 */
using System;
using System.Linq;

namespace Hydrogen.Net.Core.Models
{
    public partial class ParameterTemplate
    {
        public bool Equals(ParameterTemplate other)
        {
            if (other == null) return false;

            // Two null lists count as equal; one null list against a non-null list is unequal.
            if (ParameterTemplateItems == null && other.ParameterTemplateItems == null)
            {
                return true;
            }

            if ((ParameterTemplateItems == null && other.ParameterTemplateItems != null) ||
                (ParameterTemplateItems != null && other.ParameterTemplateItems == null) ||
                (ParameterTemplateItems.Count != other.ParameterTemplateItems.Count))
            {
                return false;
            }

            // Items are matched with Contains, which uses each item's own Equals. Duplicates are
            // not counted: [a, a] equals [a, b] in this direction because each a is found, while
            // [a, b] against [a, a] fails on b.
            foreach (ParameterTemplateItem item in ParameterTemplateItems)
            {
                if (!other.ParameterTemplateItems.Contains(item))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            ParameterTemplate objAsPart = obj as ParameterTemplate;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }

        public override int GetHashCode()
        {
            // Item hashes are XORed, so order does not matter, and a null or empty list gives 0.
            // Hashes 5 and 3 give 6, and a repeated item cancels itself out.
            int hashcode = 0;

            if (this.ParameterTemplateItems != null)
            {
                foreach (ParameterTemplateItem item in ParameterTemplateItems)
                {
                    hashcode ^= item.GetHashCode();
                }
            }

            return hashcode;
        }

        public static bool operator ==(ParameterTemplate item1, ParameterTemplate item2)
        {
            // The casts to object stop == from calling this operator again. When either side is
            // null, object.Equals is true only if both are null.
            if ((object)item1 == null || (object)item2 == null)
                return object.Equals(item1, item2);

            return item1.Equals(item2);
        }

        public static bool operator !=(ParameterTemplate item1, ParameterTemplate item2)
        {
            if ((object)item1 == null || (object)item2 == null)
                return !object.Equals(item1, item2);

            return !(item1.Equals(item2));
        }
    }
}
