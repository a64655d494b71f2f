using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using System;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Groups the side-panel pub/sub events and their argument types as nested classes.
    /// </summary>
    public class SidePanelEvents
    {
        public class ResetEvent : PubSubEvent<ResetEventArgs> { }

        /// <summary>
        /// Says who asked for the reset.
        /// </summary>
        public class ResetEventArgs : EventArgs
        {
            public PreviewResetSenderEnum resetSender { get; set; }
        }

        /// <summary>
        /// Published with a null payload when the panel collapses.
        /// </summary>
        public class SidePanelCollapseEvent : PubSubEvent<object> { }

        /// <summary>
        /// The payload is the side-panel item now shown.
        /// </summary>
        public class SidePanelContentChangeEvent : PubSubEvent<object> { }
    }
}
