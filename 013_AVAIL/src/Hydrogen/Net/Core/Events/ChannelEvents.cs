using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Groups the channel-related pub/sub events and their argument types as nested classes.
    /// </summary>
    public class ChannelEvents
    {
        /// <summary>
        /// The payload is the channel that was created.
        /// </summary>
        public class AddChannel : PubSubEvent<IChannel> { }

        /// <summary>
        /// The payload is the channel now shown.
        /// </summary>
        public class SelectionChange : PubSubEvent<IChannel> { }

        public class DeselectionChange : PubSubEvent { }

        /// <summary>
        /// The payload is the edited channel, typed as object.
        /// </summary>
        public class EditChannel : PubSubEvent<object> { }

        /// <summary>
        /// The payload is the channel that has changes not yet shown.
        /// </summary>
        public class HasChanges : PubSubEvent<IChannel> { }

        public class RefreshChannelContent : PubSubEvent<RefreshChannelContentArgs> { }

        /// <summary>
        /// Carries no data; the current channel's content is loaded again.
        /// </summary>
        public class RefreshChannelContentArgs : EventArgs
        {
        }

        /// <summary>
        /// The payload is the view model of the channel subscribed to or unsubscribed from.
        /// </summary>
        public class SubscribeChannel : PubSubEvent<object> { }
        public class UnSubscribeChannel : PubSubEvent<object> { }

        public class ChannelIndexingAlert : PubSubEvent<ChannelIndexingAlertArgs> { }

        /// <summary>
        /// Content indexed into Channel; each item names the channels it was removed from.
        /// </summary>
        public class ChannelIndexingAlertArgs : EventArgs
        {
            public IChannel Channel { get; set; }
            public IEnumerable<IIndexContent> Content { get; set; }
        }

        public class ChannelIndexingCompleteAlert : PubSubEvent<ChannelIndexingCompleteAlertArgs> { }

        /// <summary>
        /// Indexing into Channel finished; RemovedChannels holds the ids of the channels content
        /// was removed from.
        /// </summary>
        public class ChannelIndexingCompleteAlertArgs : EventArgs
        {
            public IChannel Channel { get; set; }
            public IList<Guid> RemovedChannels { get; set; } = new List<Guid>();
        }
    }
}
