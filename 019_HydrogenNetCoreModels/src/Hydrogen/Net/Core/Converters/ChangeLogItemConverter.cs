using AVAIL.Infrastructure;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Hydrogen.Net.Core.Converters
{
    /// <summary>
    /// Writes a ChangeLogItemDTO as { ChannelId, ChangeDate, AuthorId, AuthorName, Change, Type }
    /// with the Change in its own runtime form, and reads it back choosing the Change class from
    /// its members: OldKey gives a TagRenameChangeInfo, Key a TagChangeInfo, anything else a
    /// ChangeInfo.
    /// </summary>
    public class ChangeLogItemConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ChangeLogItemDTO);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var obj = JObject.Load(reader);
            var item = new ChangeLogItemDTO
            {
                ChannelId = obj["ChannelId"]?.ToObject<Guid>(serializer) ?? Guid.Empty,
                ChangeDate = obj["ChangeDate"]?.ToObject<DateTimeOffset>(serializer) ?? default(DateTimeOffset),
                AuthorId = obj["AuthorId"]?.ToObject<Guid>(serializer) ?? Guid.Empty,
                AuthorName = (string)obj["AuthorName"],
                Type = obj["Type"]?.ToObject<ChangeLogType>(serializer) ?? ChangeLogType.Add
            };

            if (obj["Change"] is JObject change)
            {
                Type changeType = change["OldKey"] != null ? typeof(TagRenameChangeInfo)
                    : change["Key"] != null ? typeof(TagChangeInfo)
                    : typeof(ChangeInfo);
                item.Change = (ChangeInfo)change.ToObject(changeType, serializer);
            }

            return item;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var item = (ChangeLogItemDTO)value;

            writer.WriteStartObject();
            writer.WritePropertyName(nameof(ChangeLogItemDTO.ChannelId));
            serializer.Serialize(writer, item.ChannelId);
            writer.WritePropertyName(nameof(ChangeLogItemDTO.ChangeDate));
            serializer.Serialize(writer, item.ChangeDate);
            writer.WritePropertyName(nameof(ChangeLogItemDTO.AuthorId));
            serializer.Serialize(writer, item.AuthorId);
            writer.WritePropertyName(nameof(ChangeLogItemDTO.AuthorName));
            writer.WriteValue(item.AuthorName);
            writer.WritePropertyName(nameof(ChangeLogItemDTO.Change));
            serializer.Serialize(writer, item.Change);
            writer.WritePropertyName(nameof(ChangeLogItemDTO.Type));
            serializer.Serialize(writer, item.Type);
            writer.WriteEndObject();
        }
    }
}
