using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Content that cannot be used for the moment (for example while it is being indexed), by
    /// channel. Shared by every view of a channel.
    /// </summary>
    public static class DisabledContentMap
    {
        private static readonly ConcurrentDictionary<Guid, HashSet<Guid>> MAP = new ConcurrentDictionary<Guid, HashSet<Guid>>();

        /// <summary>
        /// A channel left with no disabled content is dropped from the map.
        /// </summary>
        public static void Remove(Guid channelId, IEnumerable<Guid> contentIds)
        {
            if (MAP.TryGetValue(channelId, out var set))
            {
                lock (set)
                {
                    set.ExceptWith(contentIds);
                    if (set.Count == 0)
                    {
                        MAP.TryRemove(channelId, out _);
                    }
                }
            }
        }

        public static bool TryGetValue(Guid channelId, out HashSet<Guid> contentIds)
        {
            return MAP.TryGetValue(channelId, out contentIds);
        }

        public static bool HasDisabledContent(Guid channelId)
        {
            return MAP.TryGetValue(channelId, out var set) && set.Count > 0;
        }

        public static bool IsDisabled(Guid channelId, Guid contentId)
        {
            if (!MAP.TryGetValue(channelId, out var set))
            {
                return false;
            }

            lock (set)
            {
                return set.Contains(contentId);
            }
        }

        public static void Clear()
        {
            MAP.Clear();
        }
    }
}
