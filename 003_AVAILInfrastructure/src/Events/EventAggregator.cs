using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Events
{
    /// <summary>
    /// The one place events are found: each event type has a single instance for the process.
    /// </summary>
    public static class EventAggregator
    {
        private static readonly Dictionary<Type, EventBase> Events = new Dictionary<Type, EventBase>();

        public static TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (Events)
            {
                if (!Events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    Events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
