/*
 * Applies a batch of segments in Sequence order through the transaction coordinator and commits
 * once. Only after that commit does it route each segment to the users found in the batch. No
 * conflict checking is done here.
 */
using System.Collections.Generic;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Utlities;

namespace Avail.Sync.ChangeSegments
{
    /// <summary>
    /// Server Security SyncingStatus Segment Processor
    /// </summary>
    internal class SegmentTransactionProcessorServer : ISegmentProcessor
    {
        /// <summary>
        /// Internal Member For The Owning Listener
        /// </summary>
        private InboundMessageListener _container;

        /// <summary>
        /// Member Initialization
        /// Dependancy Injection
        /// </summary>
        internal SegmentTransactionProcessorServer(InboundMessageListener container)
        {
            _container = container;
        }

        void ISegmentProcessor.ProcessSegments(List<MessageSegment> segments)
        {
            Process(segments);
        }

        void ISegmentProcessor.ProcessSegmentsAsync(List<MessageSegment> segments)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(Process, segments);
        }

        /// <summary>
        /// Multiple Segment
        /// </summary>
        private void Process(object state)
        {
            var segs = state as List<MessageSegment>;
            //Get a unique list of all the users being updated
            IEnumerable<string> users = segs.Select(s => s.UserID).Distinct();
            
            // Without a coordinator, nothing is applied or routed.
            var processor = DataSyncController.InstanceIntern.GetTransCoordinator();

            if (processor == null)
            {
                return;
            }

            // This ordered query is enumerated twice, once to apply the segments and once to route
            // them.
            var orderSegment = segs.OrderBy(seg => seg.Sequence);

            foreach (var item in orderSegment)
            {
                IChangeAgent agent = DataSyncController.InstanceIntern.GetProcessor(item.AgentID);
                // ToDictionary throws if two changes in a segment share a key, and the commit is
                // then never reached.
                agent.ApplyChanges(item.ObjectKey.Value, item.Changes.ToDictionary(item1 => item1.Key, item1 => item1.Value), processor);
            }

            // Routing starts only after every change has been committed.
            processor.Commit();

            foreach (var item in orderSegment)
            {
                //Route messages
                var router = DataSyncController.InstanceIntern.GetRouter(item.AgentID);
                if (router != null)
                {
                    new Routing.Router(_container, router).Distribute(item, users);
                }
            }
        }
    }
}
