/*
 * Tag kinds, serialized to JSON by name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AVAIL.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TagType
    {
        Tag,
        Metadata
    }
}
