/*
 * Defines the event arguments and the typed PubSubEvent classes that carry file-system watcher
 * changes, global exclusion filter updates and the lifecycle of stream definitions. Each event
 * class is empty and serves only as a distinct event type bound to its argument type. Code that
 * publishes and code that subscribes pick the event by this type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Events;
using Hydrogen.Net.Core.Models;

namespace Avail.Stream.Infrastructure
{
    /// <summary>
    /// Carries the full current set of global exclusion filters, not only the filters that changed.
    /// </summary>
    public class GlobalExclusionEventArgs : EventArgs
    {
        public IEnumerable<IGlobalExclusionFilter> GlobalFilters { get; set; }

        public GlobalExclusionEventArgs(IEnumerable<IGlobalExclusionFilter> filters) =>
            GlobalFilters = filters;
    }

    public class StreamDefinitionEventArgs : EventArgs
    {
        public StreamDefinitionChangeType ChangeType { get; private set; }
        public IStreamDefinition StreamDefinition { get; private set; }
        /// <summary>
        /// Set only through the constructor, and false unless the caller asks for a rescan.
        /// </summary>
        public bool IsRescan { get; private set; }

        public StreamDefinitionEventArgs(StreamDefinitionChangeType changeType, IStreamDefinition streamDefinition, bool isRescan = false)
        {
            ChangeType = changeType;
            StreamDefinition = streamDefinition;
            IsRescan = isRescan;
        }

    }

    /// <summary>
    /// StreamDefinition, from the base class, holds the new definition, and OldStreamDefinition
    /// holds the previous one. IsRescan is always false for a modification.
    /// </summary>
    public class StreamDefinitionModifyEventArgs : StreamDefinitionEventArgs
    {
        public IStreamDefinition OldStreamDefinition { get; private set; }

        public StreamDefinitionModifyEventArgs(StreamDefinitionChangeType changeType, IStreamDefinition oldStreamDefinition, IStreamDefinition newStreamDefinition) : base(changeType, newStreamDefinition, false)
        {
            OldStreamDefinition = oldStreamDefinition;
        }
    }


    /// <summary>
    /// The create, delete and modify events share FileSystemWatcherEventArgs; only rename uses the
    /// separate rename argument type.
    /// </summary>
    public class FileSystemWatcherCreateEvent : PubSubEvent<FileSystemWatcherEventArgs> { }
    public class FileSystemWatcherDeleteEvent : PubSubEvent<FileSystemWatcherEventArgs> { }
    public class FileSystemWatcherModifyEvent : PubSubEvent<FileSystemWatcherEventArgs> { }
    public class FileSystemWatcherRenameEvent : PubSubEvent<FileSystemWatcherRenameEventArgs> { }

    public class GlobalFiltersUpdatedEvent : PubSubEvent<GlobalExclusionEventArgs> { }

    public class StreamDefinitionCreatedEvent : PubSubEvent<StreamDefinitionEventArgs> { }
    public class StreamDefinitionDeletedEvent : PubSubEvent<StreamDefinitionEventArgs> { }
    public class StreamDefinitionModifiedEvent : PubSubEvent<StreamDefinitionModifyEventArgs> { }
    /// <summary>
    /// Processor registration and unregistration reuse the same argument type as the create and
    /// delete events.
    /// </summary>
    public class StreamDefinitionProcessorRegisteredEvent : PubSubEvent<StreamDefinitionEventArgs> { }
    public class StreamDefinitionProcessorUnregisteredEvent : PubSubEvent<StreamDefinitionEventArgs> { }
}
