// Plain stand-in for the update-check service: a four-part version; missing parts are 0.
using System;
using Newtonsoft.Json;

namespace ArchVision.Beacon
{
    public class Version : IComparable<Version>
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        public int Revision { get; set; }

        public static Version Parse(string text)
        {
            var version = System.Version.Parse(text);
            return new Version
            {
                Major = version.Major,
                Minor = version.Minor,
                Build = Math.Max(version.Build, 0),
                Revision = Math.Max(version.Revision, 0)
            };
        }

        public int CompareTo(Version other)
        {
            return ToSystemVersion().CompareTo(other.ToSystemVersion());
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{Build}.{Revision}";
        }

        private System.Version ToSystemVersion()
        {
            return new System.Version(Major, Minor, Build, Revision);
        }
    }

    /// <summary>
    /// Reads and writes a Version as its "1.2.3.4" text in the feed.
    /// </summary>
    internal class VersionConverter : JsonConverter<Version>
    {
        public override Version ReadJson(JsonReader reader, Type objectType, Version existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : Version.Parse((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, Version value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
