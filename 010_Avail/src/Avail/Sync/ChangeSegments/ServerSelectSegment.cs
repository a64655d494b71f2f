/*
 * Fetches outbound change segments that are new or pending and claims them by marking them as
 * processing before returning them.
 */
using System.Collections.Generic;
using Common.Logging;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.ChangeSegments
{
    internal class ServerSelectSegment : ISelectSegmentBehavior
    {
        protected readonly ILog LOG = LogManager.GetLogger("Avail.Sync");

        #region ISelectSegmentBehavior implementation
        public List<MessageSegment> SelectSegments()
        {
            List<MessageSegment> newSegments = MessageSegment.GetSegments(
                isInbound: false,
                types: new List<RefData<SegmentType>>
                {
                    SegmentType.Change
                },
                statuses: new List<RefData<SegmentStatus>>
                {
                    SegmentStatus.New,
                    SegmentStatus.Pending
                });

            try
            {
                // If the rows were changed elsewhere first, the concurrency exception is logged
                // and the method calls itself to select and mark again. There is no limit on
                // attempts, so only a successful marking returns a list.
                MessageSegment.MarkStatus(newSegments, SegmentStatus.Processing);
            }
            catch (System.Data.Entity.Core.OptimisticConcurrencyException ocex)
            {
                LOG.Warn(ocex);
                return SelectSegments();
            }
            return newSegments;
        }
        #endregion
    }
}
