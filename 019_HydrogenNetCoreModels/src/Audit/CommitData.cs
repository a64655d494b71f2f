/*
 * Groups the audit records of one commit into five typed lists, each started empty, and offers two
 * views of them. OrderedAudits merges the lists into one sorted AuditBase sequence, while
 * ComputeHash fingerprints the serialized lists as a lowercase hex SHA-1 digest.
 */
#region

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

#endregion

namespace Hydrogen.Net.Core.Models.Audit {
    public class CommitData {
        public CommitData() {
            // default values
            Init();
        }

        private void Init() {
            // set decent defaults
            ChannelAudits = new List<ChannelAudit>();
            ChannelToContentAudits = new List<ChannelToContentAudit>();
            ContentAudits = new List<ContentAudit>();
            LocationAudits = new List<LocationAudit>();
            ParameterAudits = new List<ParameterAudit>();
            // Version is excluded from the JSON below, so changing it never alters the hash.
            Version = new Version("1.0.0.0");
        }

        public List<ChannelAudit> ChannelAudits { get; set; }
        public List<ChannelToContentAudit> ChannelToContentAudits { get; set; }
        public List<ContentAudit> ContentAudits { get; set; }
        public List<LocationAudit> LocationAudits { get; set; }
        public List<ParameterAudit> ParameterAudits { get; set; }

        public List<AuditBase> OrderedAudits() {
            // combine them all into generic AuditBase List
            var retVal = new List<AuditBase>();
            // If any list has been set to null, AddRange throws ArgumentNullException.
            retVal.AddRange(ChannelAudits);
            retVal.AddRange(ContentAudits);
            retVal.AddRange(ChannelToContentAudits);
            retVal.AddRange(LocationAudits);
            retVal.AddRange(ParameterAudits);

            // Implements IComparable for sorting purposes
            retVal.Sort();

            return retVal;
        }

        [JsonIgnore]
        public Version Version { get; set; }

        public string ComputeHash() {
            // serialize to json
            var jsonString = JsonConvert.SerializeObject(this);
            var bytes = Encoding.UTF8.GetBytes(jsonString);

            var alg = SHA1.Create();
            var hash = alg.ComputeHash(bytes);
            return ByteArrayToString(hash);
        }

        private string ByteArrayToString(byte[] ba) {
            var sb = new StringBuilder(ba.Length * 2);
            foreach (var b in ba) {
                // Each byte becomes two lowercase hex digits, for example 10 gives "0a", so
                // SHA-1's 20 bytes yield 40 characters.
                sb.AppendFormat("{0:x2}", b);
            }
            return sb.ToString();
        }
    }
}
