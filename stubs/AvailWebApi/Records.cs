// Plain stand-in for the product's web API server, for tests and local runs only.
// Server-side records for users, content and recent searches.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    internal sealed class UserRecord
    {
        public Guid Id { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// The plan (account) the user belongs to; sent as the PlanId claim.
        /// </summary>
        public Guid AccountId { get; set; }

        public Guid NamespaceId { get; set; }

        public Guid InstanceId { get; set; }

        public string RefreshToken { get; set; }

        public DateTime DateCreated { get; set; }

        public string DisplayName => $"{FirstName} {LastName}".Trim();

        public JObject ToJson()
        {
            return new JObject
            {
                ["Id"] = Id.ToString(),
                ["DateCreated"] = DateCreated,
                ["DateModified"] = DateCreated,
                ["Email"] = Email,
                ["FirstName"] = FirstName,
                ["LastName"] = LastName,
                ["DisplayName"] = DisplayName,
                ["Role"] = null
            };
        }
    }

    internal sealed class TagRecord
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public bool Is(string key, string value)
        {
            return string.Equals(Key, key, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Value ?? string.Empty, value ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed class RelatedRecord
    {
        public Guid Id { get; set; }

        public Guid TargetContentId { get; set; }

        public Guid CategoryId { get; set; }
    }

    internal sealed class ContentRecord
    {
        public Guid Id { get; set; }

        public string Avaid { get; set; }

        public string Hash { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateModified { get; set; }

        public Guid AccountId { get; set; }

        public Guid? SourceChannelId { get; set; }

        public bool IsFlagged { get; set; }

        public bool IsDynamicPath { get; set; }

        public List<string> Locations { get; } = new List<string>();

        public List<Guid> Channels { get; } = new List<Guid>();

        public List<TagRecord> Tags { get; } = new List<TagRecord>();

        /// <summary>
        /// Flags set on the content (each also stands among its tags).
        /// </summary>
        public List<TagRecord> Flags { get; } = new List<TagRecord>();

        /// <summary>
        /// Owner groups as the clients serialize Metadata: [{ "Owner": ..., "Collection": [...] }].
        /// </summary>
        public JArray Metadata { get; set; } = new JArray();

        public string LargePreview { get; set; }

        public string SmallPreview { get; set; }

        public List<JObject> Comments { get; } = new List<JObject>();

        public List<RelatedRecord> Related { get; } = new List<RelatedRecord>();

        public List<Guid> Categories { get; } = new List<Guid>();

        public bool HasRelatedContent => Related.Count > 0;

        public string Title => DisplayName ?? Name;

        /// <summary>
        /// Matches the content id, its avaid or its hash.
        /// </summary>
        public bool IsKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            return Json.IdEquals(Id.ToString(), key)
                || string.Equals(Avaid, key, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Hash, key, StringComparison.OrdinalIgnoreCase);
        }

        public void AddTag(string key, string value)
        {
            if (string.IsNullOrEmpty(key) || Tags.Any(t => t.Is(key, value)))
                return;

            Tags.Add(new TagRecord { Key = key, Value = value });
        }

        public void RemoveTag(string key, string value)
        {
            Tags.RemoveAll(t => t.Is(key, value));
        }

        public void AddLocation(string location)
        {
            if (!string.IsNullOrEmpty(location) && !Locations.Contains(location, StringComparer.OrdinalIgnoreCase))
                Locations.Add(location);
        }
    }

    internal sealed class RecentSearchRecord
    {
        public string Id { get; set; }

        public Guid UserId { get; set; }

        public DateTime Date { get; set; }

        public string Query { get; set; }

        public Guid ChannelId { get; set; }

        public string ChannelName { get; set; }

        public JObject ToJson()
        {
            return new JObject
            {
                ["Id"] = Id,
                ["Date"] = Date,
                ["Query"] = Query,
                ["ChannelName"] = ChannelName,
                ["ChannelId"] = ChannelId.ToString()
            };
        }
    }
}
