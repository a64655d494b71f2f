/*
 * Builds sort specifications as a list of single-entry dictionaries, each mapping a Field name to
 * its order. Field wraps a string, converts implicitly to and from string, and joins dotted paths.
 * SortDescriptor offers named presets, and the Add extension appends one more sort key behind the
 * ones already present.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Models
{
    public readonly struct Field
    {
        /// <summary>
        /// default(Field) leaves this null.
        /// </summary>
        readonly string _value;

        public Field(string value) => _value = value;

        public static implicit operator Field(string value) => new Field(value);
        public static implicit operator string(Field value) => value._value;

        public override string ToString() => _value;

        /// <summary>
        /// Joins with a dot, e.g. (Field)"name" + "raw" gives "name.raw".
        /// </summary>
        public static Field operator +(Field field, string value) => new Field($"{field._value}.{value}");
        public static Field operator +(Field field, Field value) => new Field($"{field._value}.{value._value}");
    }

    public class SortDescriptorProperties
    {
        public SortOrder Order { get; set; }
    }

    /// <summary>
    /// Named dictionary type; Add puts exactly one entry into each instance.
    /// </summary>
    public class SortValues : Dictionary<Field, SortDescriptorProperties>
    {
        
    }

    public class SortDescriptor : QueryBase
    {
        public const string NAME = "name";
        public const string DISPLAYNAME = "displayname";
        public const string RELEVANCE = "relevance";
        
        public const string DATECREATED = "datecreated";
        public const string DATEMODIFIED = "datemodified";
        
        /// <summary>
        /// Holds one entry per Add call, in call order.
        /// </summary>
        public List<SortValues> Sort { get; set; } = new List<SortValues>();

        public SortDescriptor()
        {
            
        }
        
        public SortDescriptor(string fieldName, SortOrder sortOrder)
        {
            this.Add(fieldName, sortOrder);
        }

        /// <summary>
        /// Default sorts by displayname ascending; DefaultWithQuery sorts by relevance ascending.
        /// </summary>
        public static SortDescriptor Default => NameAscending;

        public static SortDescriptor DefaultWithQuery => RelevanceAsc;
        
        /// <summary>
        /// Expression-bodied, so every read builds a new instance, and changes made to one never
        /// reach the next.
        /// </summary>
        public static SortDescriptor NameAscending => new SortDescriptor(DISPLAYNAME, SortOrder.Asc);
        
        public static SortDescriptor NameDescending => new SortDescriptor(DISPLAYNAME, SortOrder.Desc);
        
        public static SortDescriptor DateCreatedAsc => new SortDescriptor(DATECREATED, SortOrder.Asc);
        
        public static SortDescriptor DateCreatedDesc => new SortDescriptor(DATECREATED, SortOrder.Desc);
        
        public static SortDescriptor DateModifiedAsc => new SortDescriptor(DATEMODIFIED, SortOrder.Asc);
        
        public static SortDescriptor DateModifiedDesc => new SortDescriptor(DATEMODIFIED, SortOrder.Desc);
        
        public static SortDescriptor RelevanceAsc => new SortDescriptor(RELEVANCE, SortOrder.Asc);
        
        public static SortDescriptor RelevanceDesc => new SortDescriptor(RELEVANCE, SortOrder.Desc);
    }

    public static class SortDescriptorExtensions
    {
        /// <summary>
        /// Example: new SortDescriptor(DATECREATED, SortOrder.Desc) followed by Add(NAME,
        /// SortOrder.Asc) gives two entries, datecreated descending first and name ascending
        /// second.
        /// </summary>
        public static void Add(this SortDescriptor sortDescriptor, string fieldName, SortOrder sortOrder)
        {
            var sortValue = new SortValues
            {
                {new Field(fieldName), new SortDescriptorProperties {Order = sortOrder}}
            };

            sortDescriptor.Sort.Add(sortValue);
        }
    }
}
