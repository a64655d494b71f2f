// Plain stand-in for the maker's RPC content file reader (namespace ArchVision.Elements.Mercury.Core).
// The real binary format is not reproduced: the stand-in reads an .rpc file as text, one
// `key=value` line per field (id, rpcId64, contentName, categoryName, description, version).
// A file that can't be read or has no id is not valid.
using System;
using System.Collections.Generic;
using System.IO;

namespace ArchVision.Elements.Mercury.Core
{
    /// <summary>
    /// The metadata of one RPC content file.
    /// </summary>
    public class RPC
    {
        public RPC(string path)
        {
            var fields = RPCAccessor.ReadFields(path);
            id = Field(fields, "id");
            rpcId64 = Field(fields, "rpcId64");
            contentName = Field(fields, "contentName") ?? Path.GetFileNameWithoutExtension(path);
            categoryName = Field(fields, "categoryName");
            description = Field(fields, "description");
            isValid = !string.IsNullOrEmpty(id);
        }

        public string id { get; }

        public string rpcId64 { get; }

        public string contentName { get; }

        public string categoryName { get; }

        public string description { get; }

        public bool isValid { get; }

        private static string Field(IDictionary<string, string> fields, string key)
        {
            return fields.TryGetValue(key, out string value) ? value : null;
        }
    }

    /// <summary>
    /// Reads single values of an RPC file without building an RPC.
    /// </summary>
    public static class RPCAccessor
    {
        /// <summary>
        /// The content version written in the file, or 0 when it has none.
        /// </summary>
        public static int GetVersion(string path)
        {
            return ReadFields(path).TryGetValue("version", out string value) && int.TryParse(value, out int version) ? version : 0;
        }

        internal static IDictionary<string, string> ReadFields(string path)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        fields[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                // An unreadable file has no fields, so the RPC built from it is not valid.
            }
            return fields;
        }
    }
}
