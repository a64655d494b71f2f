using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Claims;

namespace Hydrogen.Net.Core.Converters
{
    /// <summary>
    /// Writes a Claim as { Type, Value, ValueType, Issuer, OriginalIssuer } and reads it back
    /// through the Claim constructor, which Json.NET cannot pick on its own.
    /// </summary>
    public class ClaimConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Claim);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            return ReadClaim(JObject.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            WriteClaim(writer, (Claim)value);
        }

        internal static Claim ReadClaim(JObject obj)
        {
            return new Claim(
                (string)obj["Type"],
                (string)obj["Value"] ?? string.Empty,
                (string)obj["ValueType"],
                (string)obj["Issuer"],
                (string)obj["OriginalIssuer"]);
        }

        internal static void WriteClaim(JsonWriter writer, Claim claim)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("Type");
            writer.WriteValue(claim.Type);
            writer.WritePropertyName("Value");
            writer.WriteValue(claim.Value);
            writer.WritePropertyName("ValueType");
            writer.WriteValue(claim.ValueType);
            writer.WritePropertyName("Issuer");
            writer.WriteValue(claim.Issuer);
            writer.WritePropertyName("OriginalIssuer");
            writer.WriteValue(claim.OriginalIssuer);
            writer.WriteEndObject();
        }
    }
}
