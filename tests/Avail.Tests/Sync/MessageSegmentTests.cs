using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Xunit;

namespace Avail.Tests.Sync
{
    [Collection(SyncQueueCollection.Name)]
    public class MessageSegmentTests : IDisposable
    {
        private readonly SyncDomain mDomain = new SyncDomain();
        private readonly string mUser = Guid.NewGuid().ToString();

        public MessageSegmentTests()
        {
            // The installed service's queue folders.
            Directory.CreateDirectory(MessageSegment.BuildDirectory(MessageSegment.DIR_OUTBOUND_CHANGES));
            Directory.CreateDirectory(MessageSegment.BuildDirectory(MessageSegment.DIR_REGISTRATIONS));
        }

        public void Dispose()
        {
            SyncDomain.DeleteQueueFiles(mUser);
            mDomain.Dispose();
        }

        [Fact]
        public void RegistrationIsFoundByThePackagersFilter()
        {
            mDomain.Runner.RegisterApp("Avail", mUser);

            var registration = Assert.Single(MessageSegment.GetSegments(new List<RefData<SegmentType>> { SegmentType.Register }));
            Assert.Equal(mUser, registration.UserID);
            Assert.Equal(SegmentType.Register, registration.Type);
        }

        [Fact]
        public void PostedChangeIsWrittenToAQueueFileThatPackagerAndPosterFind()
        {
            var objectKey = Guid.NewGuid();
            mDomain.Runner.PostChange("Content", mUser, objectKey, "Name", "Chair & Table");

            var segment = Directory.GetFiles(MessageSegment.BuildDirectory(MessageSegment.DIR_OUTBOUND_CHANGES), "*.pdcs")
                                   .SelectMany(File.ReadAllLines)
                                   .Select(MessageSegment.Deserialize)
                                   .Single(s => s.UserID == mUser);
            Assert.Equal("Content", segment.AgentID);
            Assert.Equal(SegmentStatus.New, segment.Status);
            Assert.True(segment.IsOutbound);
            Assert.Equal(new Change("Name", "Chair & Table"), Assert.Single(segment.Changes));

            // PackageController.BuildTransmit
            var source = MessageSegment.GetSegmentsWithFileInfo(new List<string> { mUser }, true, new List<RefData<SegmentStatus>> { SegmentStatus.New });
            Assert.Equal(objectKey, Assert.Single(source.Segments).ObjectKey);

            // ClientPostingStrategy
            var pending = MessageSegment.GetSegments("Content", new List<string> { mUser }, objectKey, true,
                new List<RefData<SegmentType>> { SegmentType.Change }, new List<RefData<SegmentStatus>> { SegmentStatus.New });
            Assert.Equal(objectKey, Assert.Single(pending).ObjectKey);
        }

        [Fact]
        public void EachSegmentTypeParsesBackFromItsStoredKey()
        {
            Assert.All(SegmentType.Items, type => Assert.Same(type, SegmentType.Parse(type.DatabaseKey)));
        }

        [Fact]
        public void NoConflictIsLoadedForAnObjectWhileAnotherObjectsChangesAreQueued()
        {
            mDomain.Runner.PostChange("Content", mUser, Guid.NewGuid(), "Name", "Chair");
            Assert.False(mDomain.Runner.LoadConflict(Guid.NewGuid()));
        }
    }
}
