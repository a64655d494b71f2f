using AVAIL.Infrastructure.Events;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Groups the stream pub/sub events as nested classes.
    /// </summary>
    public class StreamEvents
    {
        /// <summary>
        /// The payload is the stream definition created.
        /// </summary>
        public class StreamCreateEvent : PubSubEvent<object> { }

        /// <summary>
        /// The payload is the stream definition selected, or null.
        /// </summary>
        public class StreamDefinitionSelectionEvent : PubSubEvent<object> { }
    }
}
