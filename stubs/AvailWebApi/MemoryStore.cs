// Plain stand-in for the product's web API server, for tests and local runs only.
// The in-memory store: JSON objects kept per collection name and id, in insertion order.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    /// <summary>
    /// Holds JSON objects per collection and id. Every member locks <see cref="SyncRoot"/>, which is
    /// also the lock the server holds while it answers a request.
    /// </summary>
    public sealed class MemoryStore
    {
        private readonly Dictionary<string, List<KeyValuePair<string, JObject>>> _collections =
            new Dictionary<string, List<KeyValuePair<string, JObject>>>(StringComparer.OrdinalIgnoreCase);

        public object SyncRoot { get; } = new object();

        /// <summary>
        /// Returns the item or null; ids are compared as Guids when both parse, otherwise ignoring case.
        /// </summary>
        public JObject Get(string collection, string id)
        {
            lock (SyncRoot)
            {
                if (id == null || !_collections.TryGetValue(collection, out var items))
                    return null;

                return items.FirstOrDefault(x => Json.IdEquals(x.Key, id)).Value;
            }
        }

        public IList<JObject> All(string collection)
        {
            lock (SyncRoot)
            {
                if (!_collections.TryGetValue(collection, out var items))
                    return new List<JObject>();

                return items.Select(x => x.Value).ToList();
            }
        }

        /// <summary>
        /// Adds the item, or replaces the one stored under the same id in its place.
        /// </summary>
        public void Put(string collection, string id, JObject item)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            lock (SyncRoot)
            {
                if (!_collections.TryGetValue(collection, out var items))
                {
                    items = new List<KeyValuePair<string, JObject>>();
                    _collections.Add(collection, items);
                }

                var index = items.FindIndex(x => Json.IdEquals(x.Key, id));
                var entry = new KeyValuePair<string, JObject>(id, item);

                if (index < 0)
                    items.Add(entry);
                else
                    items[index] = entry;
            }
        }

        public bool Remove(string collection, string id)
        {
            lock (SyncRoot)
            {
                if (id == null || !_collections.TryGetValue(collection, out var items))
                    return false;

                return items.RemoveAll(x => Json.IdEquals(x.Key, id)) > 0;
            }
        }
    }
}
