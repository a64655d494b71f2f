/*
 * Selects change segments in New or Pending status and marks them Processing before returning
 * them.
 */
using System.Collections.Generic;
using System.Data.Entity.Core;
using Avail.Sync.DataStore.RefData;
using Common.Logging;

namespace Avail.Sync.ChangeSegments
{
    internal class ClientSelectSegment : ISelectSegmentBehavior
    {
        protected readonly ILog LOG = LogManager.GetLogger("Avail.Sync");
        public List<MessageSegment> SelectSegments()
        {
            var segments = MessageSegment.GetSegments(false, new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.New, SegmentStatus.Pending });
            try
            {
                MessageSegment.MarkStatus(segments, SegmentStatus.Processing);
            }
            catch (OptimisticConcurrencyException e)
            {
                LOG.Warn(e);
                // When the marking hits an optimistic concurrency exception, the exception is
                // logged as a warning and the whole query and marking start over.
                return SelectSegments();
            }
            return segments;
        }
    }
}
