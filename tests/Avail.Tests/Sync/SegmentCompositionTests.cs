using System;
using System.Collections.Generic;
using Avail.Sync.ChangeSegments;
using Avail.Sync.DataStore.RefData;
using Xunit;

namespace Avail.Tests.Sync
{
    public class SegmentCompositionTests
    {
        [Fact]
        public void AnObjectRecreatedAfterItsDeleteIsSentWithItsNewerChanges()
        {
            var user = Guid.NewGuid().ToString();
            var deleted = new MessageSegment(user, "Content", SegmentType.Change, SegmentStatus.New, true, true,
                new HashSet<Change>(), ActionType.Delete, DateTime.UtcNow.AddMinutes(-2));
            var recreated = new MessageSegment(user, "Content", SegmentType.Change, SegmentStatus.New, true, true,
                new HashSet<Change> { new Change("Name", "Chair") }, ActionType.Create, DateTime.UtcNow.AddMinutes(-1));

            ISegmentCompStrategy outbound = new OutboundSegmentCompStrategy();
            var composite = outbound.CompositeSegments(new List<MessageSegment> { deleted, recreated });

            Assert.Equal(ActionType.Create, composite.ChangeAction);
            Assert.Equal(new Change("Name", "Chair"), Assert.Single(composite.Changes));
        }
    }
}
