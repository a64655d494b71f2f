// Plain stand-in for the product's web API server, for tests and local runs only.
// JSON helpers: reading request bodies, looking up properties without regard to case, comparing ids.

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    internal static class Json
    {
        /// <summary>
        /// Parses without turning date strings into dates, so stored bodies are answered as sent.
        /// </summary>
        public static JToken Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        public static string Write(JToken token)
        {
            return token == null ? "null" : token.ToString(Formatting.None);
        }

        public static JToken Prop(this JObject obj, string name)
        {
            return obj?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        public static string Str(this JObject obj, string name)
        {
            var token = obj.Prop(name);
            if (token == null || token.Type == JTokenType.Null)
                return null;

            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None).Trim('"');
        }

        public static bool Bool(this JObject obj, string name)
        {
            var text = obj.Str(name);
            return text != null && bool.TryParse(text, out var value) && value;
        }

        public static JArray Arr(this JObject obj, string name)
        {
            return obj.Prop(name) as JArray;
        }

        /// <summary>
        /// Sets a property, keeping the casing of one already present under another case.
        /// </summary>
        public static void Set(this JObject obj, string name, JToken value)
        {
            var existing = obj.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            obj[existing?.Name ?? name] = value ?? JValue.CreateNull();
        }

        public static bool IdEquals(string a, string b)
        {
            if (a == null || b == null)
                return false;

            if (Guid.TryParse(a, out var ga) && Guid.TryParse(b, out var gb))
                return ga == gb;

            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsEmptyId(string id)
        {
            return string.IsNullOrEmpty(id) || (Guid.TryParse(id, out var g) && g == Guid.Empty);
        }

        public static DateTime? Date(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var value))
                return value;

            return null;
        }

        public static string Base64UrlEncode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Returns null when the text is not base64url.
        /// </summary>
        public static byte[] Base64UrlDecode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            var s = text.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4)
            {
                case 1: return null;
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }

            try
            {
                return Convert.FromBase64String(s);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// The base64url-decoded UTF-8 text of a path segment, or null when it does not decode to text.
        /// </summary>
        public static string DecodeSegment(string segment)
        {
            var bytes = Base64UrlDecode(segment);
            if (bytes == null)
                return null;

            try
            {
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
