/*
 * Key/value tag with a TagType and an operation name held as a plain string.
 */
using AVAIL.Infrastructure.Enums;

namespace AVAIL.Infrastructure.Models
{
    public class TagRequest
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public TagType TagType { get; set; }
        public string Operation { get; set; }
    }
}
