using System;
using System.IO;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Xunit;

namespace Avail.Tests.Sync
{
    [Collection(SyncQueueCollection.Name)]
    public class ClientPostingTests : IDisposable
    {
        private readonly SyncDomain mDomain = new SyncDomain();
        private readonly string mUser = Guid.NewGuid().ToString();
        private readonly string mOutbound = MessageSegment.BuildDirectory(MessageSegment.DIR_OUTBOUND_CHANGES);

        public ClientPostingTests()
        {
            // The installed service's queue folder.
            Directory.CreateDirectory(mOutbound);
        }

        public void Dispose()
        {
            SyncDomain.DeleteQueueFiles(mUser);
            mDomain.Dispose();
        }

        [Fact]
        public void PostedChangeIsWrittenToAnOutboundQueueFile()
        {
            var objectKey = Guid.NewGuid();

            mDomain.Runner.PostChange("Content", mUser, objectKey, "Name", "Chair & Table");

            var segment = Directory.GetFiles(mOutbound, "*.pdcs")
                                   .SelectMany(File.ReadAllLines)
                                   .Select(MessageSegment.Deserialize)
                                   .Single(s => s.UserID == mUser);
            Assert.Equal(objectKey, segment.ObjectKey);
            Assert.Equal("Content", segment.AgentID);
            Assert.Equal(SegmentType.Change, segment.Type);
            Assert.Equal(SegmentStatus.New, segment.Status);
            Assert.True(segment.IsOutbound);
            Assert.Equal(new Change("Name", "Chair & Table"), Assert.Single(segment.Changes));
        }
    }
}
