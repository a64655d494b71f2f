/*
 * Applies inbound segments one at a time to the change agent for each segment's AgentID, then
 * routes each one to the users in the batch, either on the calling thread or on the thread pool.
 * Registration, identity and file-boundary segments are skipped. An end-of-sequence segment is
 * applied with no changes and then reported to the SignalR hub. The hub connection and proxy are
 * static, so each new instance replaces the connection every earlier instance used, and a closed
 * connection reconnects through the Closed handler.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Utlities;
using Common.Logging;
using Microsoft.AspNet.SignalR.Client;
using System.Configuration;
using System.Threading;

namespace Avail.Sync.ChangeSegments
{
    /// <summary>
    /// Internal Class For Processing Segments
    /// </summary>
    internal class SegmentProcessor : ISegmentProcessor
    {

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger("Avail.Sync");

        /// <summary>
        /// SignalR Connection setup
        /// </summary>
        private static readonly string SIGNALR_URL = ConfigurationManager.AppSettings["AvailRestServiceSignalR"];
        /// <summary>
        /// Shared by all instances, and replaced on each construction and on each reconnect.
        /// </summary>
        private static HubConnection hubConnection = null;
        private static IHubProxy hubProxy = null;
        /// <summary>
        /// The instance whose handlers are attached to the current connection, kept so they can be
        /// detached when the connection is replaced.
        /// </summary>
        private static SegmentProcessor hubOwner = null;

        /// <summary>
        /// Internal Member For The Owning Listener
        /// </summary>
        private InboundMessageListener _container;

        /// <summary>
        /// Member Initialization
        /// </summary>
        internal SegmentProcessor(InboundMessageListener container)
        {
            this._container = container;
            InitializeHubConnection();
        }

        /// <summary>
        /// Initialize SignalR Connection
        /// </summary>
        private void InitializeHubConnection()
        {
            LOG.Debug("InitializingHubConnection and HubProxy");
            if (hubConnection != null)
            {
                // Detaching the previous owner's handlers stops the replaced connection's later
                // Closed event from starting a second reconnect loop.
                hubConnection.Closed -= hubOwner.HubConnection_Closed;
                hubConnection.StateChanged -= hubOwner.HubConnection_StateChanged;
            }

            hubOwner = this;
            // SIGNALR_URL comes from the AvailRestServiceSignalR app setting.
            hubConnection = new HubConnection(SIGNALR_URL);
            hubConnection.Closed += HubConnection_Closed;
            hubConnection.StateChanged += HubConnection_StateChanged;

            hubProxy = hubConnection.CreateHubProxy("SynchronizationHub");
            try
            {
                // Wait blocks the constructor or reconnect thread until the start finishes, and
                // wraps any failure in an AggregateException.
                hubConnection.Start().Wait();
            }

            catch(AggregateException e)
            {
                LOG.ErrorFormat("Error starting hub connection", e.Flatten());
                // A failed start also raises Closed, so it goes through the same path as a drop,
                // which waits 500 ms and tries again, with no limit on attempts.
            }
        }

        private void HubConnection_StateChanged(StateChange obj)
        {
            LOG.DebugFormat("HubConnection StateChanged : {0}", obj.NewState);
        }

        private void HubConnection_Closed()
        {
            // Closed is raised inside Start when it fails, so the new attempt runs on the thread
            // pool and the failed Start returns.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // The pause spaces out reconnect attempts.
                Thread.Sleep(500);
                LOG.Debug("Hub Disconnected");
                InitializeHubConnection();
            });
        }

        void ISegmentProcessor.ProcessSegments(List<MessageSegment> segments)
        {
            Process(segments);
        }


        void ISegmentProcessor.ProcessSegmentsAsync(List<MessageSegment> segments)
        {
            // Process runs later on a pool thread, so the caller gets no result or exception from
            // it.
            System.Threading.ThreadPool.QueueUserWorkItem(Process, segments);
        }

        private void Process(object segs)
        {
            var inboundSegments = segs as List<MessageSegment>;

            //Get a unique list of all the users being updated
            IEnumerable<string> users = (segs as List<MessageSegment>).Select(s => s.UserID).Distinct();

            // Only inbound segments are processed, and ToList fixes the set before any agent runs.
            foreach (var seg in inboundSegments.Where(seg => !seg.IsOutbound).ToList())
            {
                // The match is case-insensitive, so any casing of register is skipped without
                // being applied or routed.
                if (seg.AgentID.ToLowerInvariant() == "register")
                {
                    LOG.Warn("Registration Segment processed. Skipping...");
                    continue;
                }

                if (seg.Type == SegmentType.Identity)
                {
                    LOG.Info("Skipping identity segment in file.");
                    continue;
                }

                if (seg.Type == SegmentType.BeginningOfFile || seg.Type == SegmentType.EndOfFile)
                {
                    continue;
                }

                // The agent lookup also receives the changes as a dictionary. ToDictionary throws
                // if two changes share a key, which ends the loop for the rest of the batch.
                var processor = DataSyncController.InstanceIntern.GetProcessor(seg.AgentID, seg.Changes.ToDictionary(item => item.Key, item => item.Value));

                if (seg.ChangeAction == ActionType.Delete)
                {
                    processor.DeleteObject(seg.AccountId, seg.UserID, seg.ObjectKey.Value, seg.Changes.ToDictionary(item => item.Key, item => item.Value));
                }
                else 
                {
                    // The hub is notified only after the apply with null changes has returned.
                    if(seg.Type == SegmentType.EndOfSequence)
                    {
                        processor.ApplyChanges(seg.AccountId, seg.UserID, seg.ObjectKey.Value, null);
                        NotifyEndOfSegment(seg);
                    }
                    else
                    processor.ApplyChanges(seg.AccountId, seg.UserID, seg.ObjectKey.Value, seg.Changes.ToDictionary(item => item.Key, item => item.Value));
                }



                //Route messages
                var router = DataSyncController.InstanceIntern.GetRouter(seg.AgentID);
                // Each segment is routed right after it is applied. A segment whose agent has no
                // router is applied but not distributed.
                if (router != null)
                {
                    new Routing.Router(_container, router).Distribute(seg, users);
                }
            }
        }

        /// <summary>
        /// Notify the UI of the user's synchronization sequence
        /// </summary>
        /// <param name="seg">The end of sequence segment</param>
        private void NotifyEndOfSegment(MessageSegment seg)
        {
            try
            {
                // Guid.Parse throws for a UserID that is not a GUID. That exception and any other
                // thrown here is logged with the user instead of ending the segment loop.
                hubProxy.Invoke("SynchronizationSequenceFinished", Guid.Parse(seg.UserID), seg.ObjectKey.Value);
            }
            catch (Exception e)
            {
                LOG.ErrorFormat("hubProxy Error for user '{0}'", e, seg.UserID);
            }
        }
    }
}
