using System;
using System.Collections.Generic;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Extensions;

namespace Avail.Sync.ChangeSegments
{
    class ClientMasterSegmentCompStrategy : Avail.Sync.ChangeSegments.ISegmentCompStrategy
    {
        #region ISegmentCompStrategy Members

        /// <summary>
        /// Highest Version wins, with ties going to the newest CreatedDateTime. The winner is
        /// removed from the caller's list, and an empty list returns null.
        /// </summary>
        MessageSegment ISegmentCompStrategy.CompositeSegments(List<MessageSegment> segments)
        {
            //Take the segment with the highest Master Object Version.  If there is a tie the latest created.
            MessageSegment segLatest = null;
            segLatest = segments.OrderByDescending(seg => seg.Version).ThenByDescending(seg => seg.CreatedDateTime).FirstOrDefault();
            segments.Remove(segLatest);

            //Add the new versions from the remaining segments first come first serve
            foreach (var seg in segments)
            {
                // Union keyed on Key keeps the first occurrence: the winner's changes are kept,
                // and earlier segments beat later ones. Example: winner has A, next has A and B,
                // result is winner's A plus B.
                segLatest.Changes = segLatest.Changes.Union(seg.Changes, item => item.Key).ToHashSet();
            }
            return segLatest;
        }

        #endregion
    }
}
