/*
 * Converts objects to and from JSON with Newtonsoft.Json. A null object serializes to null, and
 * input that is not a string, or is null or whitespace, deserializes to null instead of throwing.
 */
namespace Avail.Sync.Serializers
{
    using Newtonsoft.Json;

    public class JsonSerializer<T>
        : ISerializer
    {
        public object Deserialize(object @object)
        {
            var objectString = @object as string;

            if (string.IsNullOrWhiteSpace(objectString))
                return null;

            return JsonConvert.DeserializeObject<T>(objectString);
        }

        public object Serialize(object @object)
        {
            if (@object == null)
                return null;

            return JsonConvert.SerializeObject(@object);
        }
    }
}
