using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Groups the publish and sync pub/sub events and their argument types as nested classes.
    /// </summary>
    public class PublishEvents
    {
        public class ChannelUploadStatusChangeEvent : PubSubEvent<ChannelUploadStatusChangeEventArgs> { }

        /// <summary>
        /// State of an upload job of a channel. JobType names the job (for example "Publish
        /// Content"); ErrorLog holds its errors when PublishError is set.
        /// </summary>
        public class ChannelUploadStatusChangeEventArgs : EventArgs
        {
            public Guid ChannelId { get; set; }
            public bool IsUploading { get; set; }
            public bool PublishError { get; set; }
            public string JobType { get; set; }
            public string ErrorLog { get; set; }
        }

        /// <summary>
        /// The payload is the sequence of the object whose sync begins or ends.
        /// </summary>
        public class ObjectBeginSynchronizingEvent : PubSubEvent<ISynchronizationSequence> { }
        public class ObjectEndSynchronizingEvent : PubSubEvent<ISynchronizationSequence> { }
    }
}
