using System.Collections.Generic;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Extensions;

namespace Avail.Sync.ChangeSegments
{
    /// <summary>
    /// Basic Outbound Strategic Behavior
    /// 
    /// Assumptions:
    /// 1. All Segments in the queue are accounted for
    /// 2. Composition order 3 -> 1
    /// </summary>
    internal class OutboundSegmentCompStrategy : ISegmentCompStrategy
    {
        MessageSegment ISegmentCompStrategy.CompositeSegments(List<MessageSegment> segments)
        {
            MessageSegment compSegment = null;
            // Newest first, so on a key clash the newer change is kept by the keyed Union.
            foreach (var item in segments.OrderByDescending(seg => seg.CreatedDateTime))
            {
                if (compSegment == null)
                {
                    compSegment = item;
                    continue;
                }

                // Once a Delete is found, it and the older segments no longer matter, so the loop
                // stops with the newer segments' changes and action.
                if (item.ChangeAction == ActionType.Delete)
                {
                    break;
                }

                //Merge
                compSegment.Changes = compSegment.Changes.Union(item.Changes, item1 => item1.Key).ToHashSet();

                // A Create in an older segment makes the whole composite a Create unless a Delete
                // has already been seen.
                if (item.ChangeAction == ActionType.Create && compSegment.ChangeAction != ActionType.Delete)
                {
                    compSegment.ChangeAction = item.ChangeAction;
                }

                // The first transaction found among the segments, newest first, supplies the
                // transaction id, count and sequence.
                if (!compSegment.TransactionID.HasValue)
                {
                    if (item.TransactionID.HasValue)
                    {
                        compSegment.TransactionID = item.TransactionID;
                        compSegment.TransactionCount = item.TransactionCount;
                        compSegment.Sequence = item.Sequence;
                    }
                }

            }
            return compSegment;
        }
    }
}
