using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Avail.RevitPlugin.UI.Converters
{
    /// <summary>
    /// Reads a list declared with the interface TInterface (List, IList, ICollection or IEnumerable
    /// of it) by creating each item as TConcrete; a JSON null gives null. Unlike the attribute
    /// converter it only claims those exact list types, so it can sit in the default serializer
    /// settings without taking over other members.
    /// </summary>
    public class ConcreteListType2Converter<TInterface, TConcrete> : JsonConverter where TConcrete : TInterface
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<TInterface>)
                   || objectType == typeof(IList<TInterface>)
                   || objectType == typeof(ICollection<TInterface>)
                   || objectType == typeof(IEnumerable<TInterface>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var items = serializer.Deserialize<List<TConcrete>>(reader);
            return items?.Cast<TInterface>().ToList();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var item in (IEnumerable<TInterface>)value)
            {
                serializer.Serialize(writer, item, item?.GetType());
            }
            writer.WriteEndArray();
        }
    }
}
