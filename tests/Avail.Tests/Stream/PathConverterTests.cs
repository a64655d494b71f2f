using System;
using Avail.Stream.NTFS;
using Xunit;

namespace Avail.Tests.Stream
{
    /// <summary>
    /// How local paths the journal reports are turned back into the shared paths a stream
    /// definition names (the platform-independent part of PathConverter).
    /// </summary>
    public class PathConverterTests
    {
        // The map is process wide, so each test uses drive paths of its own.
        private readonly string mLocal = @"F:\Shares\" + Guid.NewGuid().ToString("N");

        [Fact]
        public void MapsPathsBelowAMappedLocalFolderToItsSharedPath()
        {
            PathConverter.MapLocalToResolvedPath(mLocal + @"\", @"\\fs01\Music");

            string resolved;
            Assert.True(PathConverter.TryGetAssociatedPathFromLocalPath("fs01", mLocal + @"\Rock\song.mp3", out resolved));
            Assert.Equal(@"\\fs01\Music\Rock\song.mp3", resolved);

            Assert.True(PathConverter.TryGetAssociatedPathFromLocalPath("fs01", mLocal.ToUpperInvariant(), out resolved));
            Assert.Equal(@"\\fs01\Music", resolved);
        }

        [Fact]
        public void KeepsTheFirstMappingAndRejectsPathsOutsideIt()
        {
            PathConverter.MapLocalToResolvedPath(mLocal, @"\\fs01\First");
            PathConverter.MapLocalToResolvedPath(mLocal, @"\\fs01\Second");

            string resolved;
            Assert.True(PathConverter.TryGetAssociatedPathFromLocalPath("fs01", mLocal + @"\a.txt", out resolved));
            Assert.Equal(@"\\fs01\First\a.txt", resolved);

            // A sibling whose name only starts like the mapped folder is not below it.
            Assert.False(PathConverter.TryGetAssociatedPathFromLocalPath("fs01", mLocal + @"Old\a.txt", out resolved));
            Assert.Null(resolved);
        }

        [Fact]
        public void SendsRecycleBinPathsToTheServersAdminShare()
        {
            string resolved;
            Assert.True(PathConverter.TryGetAssociatedPathFromLocalPath("fs01", @"C:\$RECYCLE.BIN\S-1-5-21\$RABC.rvt", out resolved));
            Assert.Equal(@"\\fs01\C$\$RECYCLE.BIN\S-1-5-21\$RABC.rvt", resolved);
        }
    }
}
