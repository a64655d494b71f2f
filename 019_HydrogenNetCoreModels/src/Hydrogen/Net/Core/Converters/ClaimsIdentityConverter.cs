using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security.Claims;

namespace Hydrogen.Net.Core.Converters
{
    /// <summary>
    /// Writes a ClaimsIdentity as { AuthenticationType, NameClaimType, RoleClaimType, Label,
    /// Claims: [claim, ...] }, each claim in the ClaimConverter form, and reads that form back.
    /// </summary>
    public class ClaimsIdentityConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ClaimsIdentity);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var obj = JObject.Load(reader);
            var claims = (obj["Claims"] as JArray)?.OfType<JObject>().Select(ClaimConverter.ReadClaim) ?? Enumerable.Empty<Claim>();

            return new ClaimsIdentity(
                claims,
                (string)obj["AuthenticationType"],
                (string)obj["NameClaimType"] ?? ClaimsIdentity.DefaultNameClaimType,
                (string)obj["RoleClaimType"] ?? ClaimsIdentity.DefaultRoleClaimType)
            {
                Label = (string)obj["Label"]
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var identity = (ClaimsIdentity)value;

            writer.WriteStartObject();
            writer.WritePropertyName("AuthenticationType");
            writer.WriteValue(identity.AuthenticationType);
            writer.WritePropertyName("NameClaimType");
            writer.WriteValue(identity.NameClaimType);
            writer.WritePropertyName("RoleClaimType");
            writer.WriteValue(identity.RoleClaimType);
            writer.WritePropertyName("Label");
            writer.WriteValue(identity.Label);
            writer.WritePropertyName("Claims");
            writer.WriteStartArray();
            foreach (var claim in identity.Claims)
            {
                ClaimConverter.WriteClaim(writer, claim);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }
    }
}
