/*
 * Resolves a batch of inbound change segments against the local change segments for the same
 * object. The inbound composite strategy merges the batch into one segment. Local New and Pending
 * segments for that object key are fetched, marked Processing and merged by the outbound strategy,
 * and then the two change sets are compared. A conflict marks both composites Conflict, saves them
 * and reports it to DataSyncController. Otherwise the surviving inbound changes or delete go to
 * the agent's processor, and the leftover local changes are saved back on the outbound composite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Extensions;
using Avail.Sync.Utlities;

namespace Avail.Sync.ChangeSegments
{
    /// <summary>
    /// Internal Class For Processing Segments
    /// </summary>
    internal class ClientSegmentProcessor : ISegmentProcessor
    {
        /// <summary>
        /// Internal Member For The Owning Listener
        /// </summary>
        private InboundMessageListener _container;

        /// <summary>
        /// Member Initialization
        /// </summary>
        internal ClientSegmentProcessor(InboundMessageListener container)
        {
            _container = container;
        }

        void ISegmentProcessor.ProcessSegments(List<MessageSegment> segments)
        {
            // Runs the whole resolution synchronously on the calling thread.
            Process(segments);
        }

        void ISegmentProcessor.ProcessSegmentsAsync(List<MessageSegment> segments)
        {
        }

        /// <summary>
        /// Process The Inbound Segment
        /// Composit Resolver
        /// </summary>
        private void Process(List<MessageSegment> inboundSegments)
        {
            var hasConflict = false;
            // Inbound segments already in Pending status. Changes they carry are removed from the
            // local change set before conflict detection, and again before the outbound composite
            // is saved.
            var removedSegments = inboundSegments.Where(ins => ins.Status == SegmentStatus.Pending).ToList();
            // A null composite means there is nothing to resolve, and the method then does
            // nothing.
            var inboundCompSegment = _container.CompMasterInboundStrategy.CompositeSegments(inboundSegments);

            if (inboundCompSegment != null)
            {
                List<MessageSegment> segs = null;
                // Local change segments for the same object key that are in New or Pending status.
                segs = MessageSegment.GetSegments(true, inboundCompSegment.ObjectKey, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.New, SegmentStatus.Pending });
                // Only the first Pending local segment is used when its changes are subtracted
                // below.
                var pendingSegment = segs.FirstOrDefault(s => s.Status == SegmentStatus.Pending);
            

                // A local Pending segment with no Pending inbound segment in the batch counts as
                // unresolved. The exception is thrown before any status is changed.
                if (pendingSegment != null && removedSegments.Count == 0)
                {
                    throw new ArgumentException("Pending segments not resolved.");
                }

                //. Mark as processing to avoid segments being fetched
                MessageSegment.MarkStatus(segs, SegmentStatus.Processing);
                // Local segments are merged newest first, down to the newest Delete; the composite
                // is a Delete when the newest of them is.
                var outboundCompSegment = _container.CompMasterOutboundStrategy.CompositeSegments(segs);

                 

                if (outboundCompSegment != null)
                {
                    // A local Delete wins outright: nothing inbound is applied, no conflict is
                    // raised and only the Processing status has been written.
                    if (outboundCompSegment.ChangeAction == ActionType.Delete)
                    {
                        return;
                    }

                    var clientInboundChanges = inboundCompSegment.Changes;
                    var clientOutboundChanges = outboundCompSegment.Changes.ToHashSet();

                    if (pendingSegment != null)
                    {
                        // Changes already held by the local Pending segment are taken out of the
                        // inbound side, so they cannot conflict with themselves.
                        clientInboundChanges = inboundCompSegment.Changes.Except(pendingSegment.Changes).ToHashSet();

                        if(removedSegments.Count > 0)
                        {
                            // A local Pending change leaves the outbound set only when some
                            // inbound Pending segment also carries it, so that change no longer
                            // counts as a local edit.
                            foreach(var change in pendingSegment.Changes)
                            {
                                if (clientOutboundChanges.Contains(change)){
                                    foreach (var remSeg in removedSegments)
                                    {
                                        if (remSeg.Changes.Contains(change))
                                        {
                                            clientOutboundChanges.Remove(change);
                                            break;
                                        }
                                           
                                    }
                                }
                            }
                        }
                    }

                    // A local Delete has already returned above, so the second test reduces to the
                    // inbound composite being a Delete while local changes exist. That case always
                    // counts as a conflict.
                    hasConflict = clientInboundChanges.FindConflict(clientOutboundChanges) || (inboundCompSegment.ChangeAction == ActionType.Delete && outboundCompSegment.ChangeAction != ActionType.Delete);

                    //Mark Client In Queue segment to conflict state
                    if (hasConflict)
                    {
                        // Both composites are saved in Conflict status and nothing is applied. The
                        // controller gets the agent ID and object key.
                        outboundCompSegment.Status = SegmentStatus.Conflict;
                        outboundCompSegment.Save();

                        //Mark Server In Queue Item
                        inboundCompSegment.Status = SegmentStatus.Conflict;
                        inboundCompSegment.Save();
                        DataSyncController.InstanceIntern.OnConflictFound(inboundCompSegment.AgentID, inboundCompSegment.ObjectKey.Value);
                    }
                }

                //No Conflict Resolver For Inbound segment
                if (!hasConflict)
                {
                    var processor = DataSyncController.InstanceIntern.GetProcessor(inboundCompSegment.AgentID);

                    // An inbound Delete gets here only when there was no local composite, because
                    // otherwise it would have been a conflict.
                    if (inboundCompSegment.ChangeAction == ActionType.Delete)
                    {
                        processor.DeleteObject(inboundCompSegment.ObjectKey.Value);
                    }
                    else
                    {
                        var finalChanges = inboundCompSegment.Changes;

                        if (outboundCompSegment != null)
                        {
                            // For example, inbound changes a and b against local changes b and c,
                            // as equal Change objects, leave only a to apply.
                            finalChanges = finalChanges.Except(outboundCompSegment.Changes).ToHashSet();
                        }

                        if(pendingSegment != null)
                        {
                            finalChanges = finalChanges.Except(pendingSegment.Changes).ToHashSet();
                        }

                        // ToDictionary throws if two remaining changes share a key. The inbound
                        // version is passed along with the changes.
                        processor.ApplyChanges(inboundCompSegment.ObjectKey.Value, finalChanges.ToDictionary(item => item.Key, item => item.Value), inboundCompSegment.Version);
                    }

                    //CommitOutbound
                    if (outboundCompSegment != null)
                    {
                        // The local composite keeps only changes that neither the inbound
                        // composite nor any inbound Pending segment carries. In the example above
                        // it keeps c.
                        var finalOutboundChanges = outboundCompSegment.Changes.Except(inboundCompSegment.Changes).ToHashSet();
                        foreach (var segment in removedSegments)
                        {
                            finalOutboundChanges = finalOutboundChanges.Except(segment.Changes).ToHashSet();
                        }
                        outboundCompSegment.Changes = finalOutboundChanges;
                        // The local composite takes the inbound version, but it is saved only when
                        // changes remain.
                        outboundCompSegment.Version = inboundCompSegment.Version;
                        if (finalOutboundChanges.Count > 0)
                        {
                            outboundCompSegment.Save();
                        }
                    }

                    // Reached on every path without a conflict, including when no local segments
                    // existed.
                    DataSyncController.InstanceIntern.OnConflictResolved(inboundCompSegment.ObjectKey.Value);
                }
            }
        }
    }
}
