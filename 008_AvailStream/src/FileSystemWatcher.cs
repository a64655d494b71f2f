/*
 * Abstract base that keeps a set of watched directories in step with stream definitions by
 * reacting to aggregator events. Init(streamService) stores the service and subscribes three
 * handlers. Registering a definition passes each of its directories to the subclass's
 * AddDirectory, and unregistering passes each to RemoveDirectory. A standalone directory-added
 * event is wrapped in a new directory definition and added. Dispose(true) removes the same three
 * subscriptions.
 */
using Avail.Stream.Infrastructure;
using AVAIL.Infrastructure.Events;
using Common.Logging;
using System;

namespace Avail.Stream
{
    public abstract class FileSystemWatcher : IFileSystemWatcher, IDisposable
    {
        protected static readonly ILog ScanLOG = LogManager.GetLogger("Scanner");

        public IStreamService StreamService { get; set; }

        public abstract void Init();

        public abstract void Start();

        public abstract void Stop();

        protected abstract void AddDirectory(IStreamDefinitionDirectory dir);
        protected abstract void RemoveDirectory(IStreamDefinitionDirectory dir);

        /// <summary>
        /// Must run before events arrive, because the registration handler calls StreamService when
        /// a rescan is flagged.
        /// </summary>
        public virtual void Init(IStreamService streamService)
        {
            StreamService = streamService;

            EventAggregator.GetEvent<StreamDefinitionProcessorRegisteredEvent>().Subscribe(OnStreamDefinitionProcessorRegistered);
            EventAggregator.GetEvent<StreamDefinitionProcessorUnregisteredEvent>().Subscribe(OnStreamDefinitionProcessorUnregistered);
            // Only this subscription asks for a background thread, so AddDirectory may be called
            // off the publishing thread for this event.
            EventAggregator.GetEvent<StreamDefinitionDirectoryAddedEvent>().Subscribe(OnStreamDefinitionDirectoryAdded, ThreadOption.BackgroundThread);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void OnStreamDefinitionProcessorRegistered(StreamDefinitionEventArgs args)
        {
            ScanLOG.DebugFormat("Definition - {0}: Adding directories for new Stream Definition...", args.StreamDefinition.Name);
            foreach (IStreamDefinitionDirectory dir in args.StreamDefinition.Directories)
            {
                AddDirectory(dir);
            }
            // For a rescan, once every directory has been added, the definition is patched to the
            // Complete rescan state; the cast requires the concrete StreamDefinition type.
            if(args.IsRescan)
            {
                StreamService.PatchStreamDefinitionAsync((StreamDefinition)args.StreamDefinition, new StreamDefinitionPatchRequest(StreamDefinitionRescanState.Complete));
            }
        }

        protected void OnStreamDefinitionProcessorUnregistered(StreamDefinitionEventArgs args)
        {
            foreach (IStreamDefinitionDirectory dir in args.StreamDefinition.Directories)
            {
                RemoveDirectory(dir);
            }
        }

        protected void OnStreamDefinitionDirectoryAdded(StreamDefinitionDirectoryAddedEventArgs args)
        {
            StreamDefinitionDirectory dirDef = new StreamDefinitionDirectory(args.Path, args.IncludeSubPaths);
            AddDirectory(dirDef);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the same three handlers that Init attached, so no further events reach
                // this watcher.
                EventAggregator.GetEvent<StreamDefinitionProcessorRegisteredEvent>().Unsubscribe(OnStreamDefinitionProcessorRegistered);
                EventAggregator.GetEvent<StreamDefinitionProcessorUnregisteredEvent>().Unsubscribe(OnStreamDefinitionProcessorUnregistered);
                EventAggregator.GetEvent<StreamDefinitionDirectoryAddedEvent>().Unsubscribe(OnStreamDefinitionDirectoryAdded);
            }
        }
    }
}
