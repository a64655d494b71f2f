using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Hydrogen.Net.Core.Converters
{
    /// <summary>
    /// Writes a System.Tuple as { Item1, Item2, ... } and reads it back through the tuple's
    /// constructor; a missing item takes its type's default.
    /// </summary>
    public class TupleConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition().FullName.StartsWith("System.Tuple`");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var obj = JObject.Load(reader);
            var itemTypes = objectType.GetGenericArguments();
            var items = new object[itemTypes.Length];

            for (int i = 0; i < itemTypes.Length; i++)
            {
                var token = obj.GetValue("Item" + (i + 1), StringComparison.OrdinalIgnoreCase);
                if (token != null && token.Type != JTokenType.Null)
                    items[i] = token.ToObject(itemTypes[i], serializer);
                else if (itemTypes[i].IsValueType)
                    items[i] = Activator.CreateInstance(itemTypes[i]);
            }

            return Activator.CreateInstance(objectType, items);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var type = value.GetType();

            writer.WriteStartObject();
            for (int i = 1; i <= type.GetGenericArguments().Length; i++)
            {
                writer.WritePropertyName("Item" + i);
                serializer.Serialize(writer, type.GetProperty("Item" + i).GetValue(value));
            }
            writer.WriteEndObject();
        }
    }
}
