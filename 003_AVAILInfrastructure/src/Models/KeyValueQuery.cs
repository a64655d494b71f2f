/*
 * Key/value match clauses for a search's Must list; TagQuery and KeycardQuery fill all three
 * properties through their constructors.
 */
using AVAIL.Infrastructure.Enums;

namespace AVAIL.Infrastructure.Models
{
    public class KeyValueQuery : QueryBase
    {
        public string Key { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Nullable, so a plain KeyValueQuery carries no tag type unless one is set.
        /// </summary>
        public TagType? TagType { get; set; }
    }

    public class TagQuery : KeyValueQuery
    {
        public TagQuery(string key, string value)
        {
            TagType = Enums.TagType.Tag;
            Key = key;
            Value = value;
        }
    }

    public class KeycardQuery : KeyValueQuery
    {
        public KeycardQuery(string key, string value)
        {
            TagType = Enums.TagType.Tag;
            Key = key;
            Value = value;
        }
    }
}
