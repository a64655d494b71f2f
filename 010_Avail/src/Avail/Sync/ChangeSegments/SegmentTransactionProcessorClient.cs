/*
 * Resolves a batch of inbound segments against local change segments and applies them as one
 * transaction. For each inbound segment, the local New and Pending segments with the same agent,
 * user and object key are fetched, marked Processing and merged by the outbound strategy. Inbound
 * changes with no local match are collected, and the merged local segment is trimmed of the
 * changes the inbound one carries. If the batch has no conflict, the collected changes are applied
 * in Sequence order through the transaction coordinator and committed, and the trimmed local
 * composites are saved back as New. The first conflict stops the loop and restores the local
 * segments' statuses.
 */
using System.Collections.Generic;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Utlities;

namespace Avail.Sync.ChangeSegments
{
    /// <summary>
    /// Client Transaction Segment Processor
    /// </summary>
    internal class SegmentTransactionProcessorClient : ISegmentProcessor
    {
        /// <summary>
        /// Internal Member For The Owning Listener
        /// </summary>
        private InboundMessageListener _container;

        /// <summary>
        /// Member Initialization
        /// </summary>
        internal SegmentTransactionProcessorClient(InboundMessageListener container)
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
            var inboundSegments = state as List<MessageSegment>;
     
            var hasConflict = false;
            List<MessageSegment> segs = null;
            MessageSegment outboundCompSegment = null;

            var finalOutboundSegment = new List<MessageSegment>();
            
            //Key = Inbound Segment
            //Value = New Change Set Resolved for processing
            var changes = new Dictionary<MessageSegment, HashSet<Change>>();
            // Without a coordinator the method returns before any local segment is fetched or
            // marked.
            var processor = DataSyncController.InstanceIntern.GetTransCoordinator();
            

            if (processor == null)
            {
                return;
            }

            // Every fetched list is kept here, so their statuses can be put back if a conflict
            // occurs.
            var removedSegments = new List<List<MessageSegment>>();
            var pendingSegments = new List<MessageSegment>();

            foreach (var inboundSegment in inboundSegments)
            {
                segs = MessageSegment.GetSegments(inboundSegment.AgentID, new List<string>(){ inboundSegment.UserID }, inboundSegment.ObjectKey, true, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.New, SegmentStatus.Pending });

                // Only the first Pending segment is subtracted from the changes, but every Pending
                // one is remembered so it can be restored to Pending.
                var pendingSegment = segs.FirstOrDefault(s => s.Status == SegmentStatus.Pending);

                pendingSegments.AddRange(segs.Where(s => s.Status == SegmentStatus.Pending));

                //. Mark as processing so subsequent segments don't get pulled
                MessageSegment.MarkStatus(segs, SegmentStatus.Processing);

                // The list is recorded before the null and empty check below. Later iterations
                // overwrite outboundCompSegment, so this list is what tracks the fetched segments.
                removedSegments.Add(segs);

                if (segs != null && segs.Count > 0)
                {
                    outboundCompSegment = _container.CompMasterOutboundStrategy.CompositeSegments(segs);

                    if (outboundCompSegment != null)
                    {
                        var inboundSegmentFinalChanges = inboundSegment.Changes;
                        if (pendingSegment != null)
                        {
                            // Changes the local Pending segment already holds are not counted as
                            // conflicts with the inbound segment.
                            inboundSegmentFinalChanges = inboundSegment.Changes.Except(pendingSegment.Changes).ToHashSet();
                        }
                        //Detect and break

                        if (hasConflict = inboundSegmentFinalChanges.FindConflict(outboundCompSegment.Changes))
                        {
                            // Later inbound segments are never fetched or marked, and nothing
                            // collected so far gets applied.
                            break;
                        }

                        // For example, inbound changes a and b against a local composite holding b
                        // and c, as equal Change objects, collect only a for applying.
                        var inboundChanges = inboundSegment.Changes.Except(outboundCompSegment.Changes).ToHashSet();

                        if (pendingSegment != null)
                        {
                            inboundChanges = inboundChanges.Except(pendingSegment.Changes).ToHashSet();
                        }

                        //Track Changes To Be Applied
                        changes.Add(inboundSegment, inboundChanges);
                        //Update Outbound CompSegment With New ChangeSet
                        var outboundChanges = outboundCompSegment.Changes.Except(inboundSegment.Changes).ToHashSet();
                        // The trimmed set replaces the composite's changes in memory only. With
                        // the example above it keeps c, and it is saved only after commit.
                        outboundCompSegment.Changes = outboundChanges;
                        outboundCompSegment.Version = inboundSegment.Version;

                        //Hold For Commit - On Commit Only
                        if (outboundChanges.Count > 0)
                        {
                            // A composite with no leftover changes is dropped and never saved.
                            finalOutboundSegment.Add(outboundCompSegment);
                        }
                    }
                    else
                    {
                        //Inbound Segment No Conflict Hold For Commit
                        changes.Add(inboundSegment, inboundSegment.Changes);
                    }
                }
                else
                {
                    //No Outbound Changes
                    changes.Add(inboundSegment, inboundSegment.Changes);
                }

            }

            if (!hasConflict)
            {
                // Changes are applied in the inbound segments' Sequence order, not in batch order.
                foreach (var key in changes.Keys.OrderBy(seg => seg.Sequence))
                {
                    IChangeAgent agent = DataSyncController.InstanceIntern.GetProcessor(key.AgentID);
                    // Passing the coordinator puts every apply into the same transaction that
                    // Commit then finishes.
                    agent.ApplyChanges(key.ObjectKey.Value, changes[key].ToDictionary(item => item.Key, item => item.Value), key.Version, processor);
                }
                processor.Commit();

                //Requeue Discarded Changes
                foreach (var item in finalOutboundSegment)
                {
                    // The leftover local changes are requeued as a New segment outside any
                    // transaction: the count is 0, there is no transaction ID and the sequence is
                    // -1.
                    item.Status = SegmentStatus.New;
                    item.TransactionCount = 0;
                    item.TransactionID = null;
                    item.Sequence = -1;
                    item.Save();
                }
            }
            else
            {
                // Local segments return to the status they held before this batch.
                var heldSegments = removedSegments.SelectMany(l => l).ToList();
                // Segments fetched as New go back to New, and those fetched as Pending go back to
                // Pending.
                MessageSegment.MarkStatus(heldSegments.Except(pendingSegments).ToList(), SegmentStatus.New);
                MessageSegment.MarkStatus(pendingSegments, SegmentStatus.Pending);
            }
        }
    }
}
