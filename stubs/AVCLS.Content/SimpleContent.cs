// Plain stand-in for the data contract of the maker's local content library service (namespace
// Content): one RPC file as the service stores it. Serialized as a plain data contract (all public
// read/write properties).
using System;

namespace Content
{
    public class SimpleContent
    {
        /// <summary>The Windows account the record belongs to.</summary>
        public string SID { get; set; }

        public string Guid { get; set; }

        public string RpcId { get; set; }

        public int Version { get; set; }

        public string Path { get; set; }

        public string Title { get; set; }

        public string Category { get; set; }

        public string Keywords { get; set; }

        public bool IsLicensed { get; set; }

        public DateTime Timestamp { get; set; }

        public bool UpdateApi { get; set; }
    }
}
