using System;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// Reads a member declared as an interface (or abstract type) into the concrete type TConcrete;
    /// writing is the serializer's usual output of the value.
    /// </summary>
    public class ConcreteTypeConverter<TConcrete> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsAssignableFrom(typeof(TConcrete));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<TConcrete>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
