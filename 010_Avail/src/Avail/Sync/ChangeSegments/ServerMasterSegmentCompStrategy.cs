/*
 * Chooses one change segment from a group for one object and folds into it the changes of the
 * other segments at that object's current version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Avail.Sync;
using Avail.Sync.Extensions;

namespace Avail.Sync.ChangeSegments
{
    internal class ServerMasterSegmentCompStrategy : ISegmentCompStrategy
    {
        #region ISegmentCompStrategy Members

        MessageSegment ISegmentCompStrategy.CompositeSegments(List<MessageSegment> segments)
        {
            MessageSegment winner = null;
            var sortedSegments = segments.OrderByDescending(seg => seg.Version).ThenByDescending(seg => seg.CreatedDateTime);
            // Agent and object key are read from the first segment only, so the list must be
            // non-empty and hold one object.
            var applicationVersion = DataSyncController.InstanceIntern.GetProcessor(segments[0].AgentID).GetVersion(segments[0].ObjectKey.Value);

            foreach (var curr in sortedSegments)
            {
                // Because the order is descending, a top segment newer than the stored version
                // ends the loop at once and null is returned. A segment at 0 also matches a stored
                // -1.
                if (curr.Version != applicationVersion && !(curr.Version == 0 && applicationVersion == -1))
                    break;

                if (winner == null)
                    winner = curr;
                else if (winner.Changes.Except(curr.Changes).Intersect(curr.Changes, item => item.Key).Count() <= 0)
                    winner.Changes = winner.Changes.Union(curr.Changes, item => item.Key).ToHashSet(); 
            }

            return winner;
        }
        #endregion
    }
}
