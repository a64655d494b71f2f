using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avail.Sync.DataStore.RefData;
using Xunit;

namespace Avail.Tests.Sync
{
    [Collection(ProcessEnvironmentCollection.Name)]
    public class DcsFileTests : IDisposable
    {
        private readonly SyncDomain mDomain;
        private readonly string mOldProgramData = Environment.GetEnvironmentVariable("ProgramData");

        public DcsFileTests()
        {
            mDomain = new SyncDomain();
            // The packager's local folders sit under ProgramData.
            Environment.SetEnvironmentVariable("ProgramData", mDomain.Folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ProgramData", mOldProgramData);
            mDomain.Dispose();
        }

        [Fact]
        public void WrittenTransmitFileIsReadBack()
        {
            var user = Guid.NewGuid().ToString();
            var account = Guid.NewGuid();
            var written = Enumerable.Range(1, 3).Select(i => new MessageSegment(user, "Content", SegmentType.Change, SegmentStatus.New,
                Guid.NewGuid(), true, true, i, new HashSet<Change> { new Change("Name", "Chair " + i) })).ToList();

            var path = mDomain.Runner.WriteTransmitFile(Guid.NewGuid() + ".dcs", written.Select(MessageSegment.Serialize).ToArray());
            var read = mDomain.Runner.UnpackFile(path, account).Select(MessageSegment.Deserialize).ToList();

            Assert.Equal(written.Select(s => s.DatabaseKey), read.Select(s => s.DatabaseKey));
            Assert.Equal(written.Select(s => s.Changes.Single()), read.Select(s => s.Changes.Single()));
            Assert.All(read, s => Assert.Equal(account, s.AccountId));
            Assert.All(read, s => Assert.False(s.IsOutbound));
        }

        [Fact]
        public void AMissingFileIsReportedWhenOpened()
        {
            var path = Path.Combine(mDomain.Folder, Guid.NewGuid() + ".dcs");

            Assert.Throws<FileNotFoundException>(() => mDomain.Runner.UnpackFile(path, Guid.NewGuid()));
        }
    }
}
