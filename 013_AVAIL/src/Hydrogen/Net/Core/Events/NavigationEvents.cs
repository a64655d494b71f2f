using AVAIL.Infrastructure.Events;
using System;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Groups the navigation pub/sub events as nested classes.
    /// </summary>
    public class NavigationEvents
    {
        /// <summary>
        /// The payload is the presenter to show over the full view.
        /// </summary>
        public class FullViewOpenEvent : PubSubEvent<object> { }

        public class FullViewCloseEvent : PubSubEvent { }

        /// <summary>
        /// The payload is the id of the channel to go to.
        /// </summary>
        public class ChannelNavigationEvent : PubSubEvent<Guid> { }

        /// <summary>
        /// A link was stored for the app to open; ILinkNavigationService.Get takes it.
        /// </summary>
        public class LinkNavigationEvent : PubSubEvent { }
    }
}
