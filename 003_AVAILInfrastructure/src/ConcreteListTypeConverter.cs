using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// Reads a list declared with the interface TInterface by creating each item as TConcrete; a
    /// JSON null gives null. Writing is the serializer's usual output of the list.
    /// </summary>
    public class ConcreteListTypeConverter<TInterface, TConcrete> : JsonConverter where TConcrete : TInterface
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsAssignableFrom(typeof(List<TInterface>));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var items = serializer.Deserialize<List<TConcrete>>(reader);
            return items?.Cast<TInterface>().ToList();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
