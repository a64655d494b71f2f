using System;
using Avail.Stream.NTFS;
using Xunit;

namespace Avail.Tests.Stream
{
    /// <summary>
    /// The folder map a volume's scan fills: paths built from parent links, watch counts, and the
    /// reverse lookup kept current through renames, moves and deletes.
    /// </summary>
    public class DirectoryMapCacheTests
    {
        private readonly Guid mRoot = Guid.NewGuid();
        private readonly Guid mMusic = Guid.NewGuid();
        private readonly Guid mRock = Guid.NewGuid();
        private readonly Guid mJazz = Guid.NewGuid();
        private readonly Guid mLive = Guid.NewGuid();
        private readonly DirectoryMapCache mMap = new DirectoryMapCache("E:");

        public DirectoryMapCacheTests()
        {
            // Added children first, as a volume enumeration may report them.
            mMap.AddEntry(new CacheEntry(mRock, mLive, "Live"));
            mMap.AddEntry(new CacheEntry(mMusic, mRock, "Rock"));
            mMap.AddEntry(new CacheEntry(mMusic, mJazz, "Jazz"));
            mMap.AddEntry(new CacheEntry(mRoot, mMusic, "Music"));
            mMap.AddEntry(new CacheEntry(Guid.Empty, mRoot, "E:"));
            mMap.BuildReverseLookup();
            mMap.MapChildren();
        }

        [Fact]
        public void BuildsPathsFromParentLinksAndLooksThemUpIgnoringCaseAndTrailingBackslash()
        {
            string path;
            Assert.True(mMap.TryBuildPath(mLive, out path));
            Assert.Equal(@"E:\Music\Rock\Live", path);
            Assert.Equal(5, mMap.CacheCount());
            Assert.Equal(5, mMap.ReverseLookupCount());

            Assert.Equal(mRock, mMap.FilePathToFRN(@"e:\music\ROCK\"));
            Assert.Equal(Guid.Empty, mMap.FilePathToFRN(@"E:\Music\Pop"));
            Assert.False(mMap.TryBuildPath(Guid.NewGuid(), out path));
        }

        [Fact]
        public void MappingWatchesTheFolderAndOptionallyItsSubFoldersUntilUnmapped()
        {
            mMap.MapDirectory(@"E:\Music\Rock", false);

            Assert.True(mMap.DoICare(mRock));
            Assert.False(mMap.DoICare(mLive));
            Assert.False(mMap.DoICare(mMusic));

            mMap.MapDirectory(@"E:\Music\", true);

            Assert.True(mMap.DoICare(@"E:\Music"));
            Assert.True(mMap.DoICare(mJazz));
            Assert.True(mMap.DoICare(mLive));

            // Rock is watched twice; removing the sub folder watch leaves its own.
            mMap.UnMapDirectory(@"E:\Music", true);

            Assert.True(mMap.DoICare(mRock));
            Assert.False(mMap.DoICare(mMusic));
            Assert.False(mMap.DoICare(mJazz));
            Assert.False(mMap.DoICare(mLive));
        }

        [Fact]
        public void RenamesMovesAddsAndRemovesKeepTheReverseLookupCurrent()
        {
            // Rock moves under Jazz and is renamed Fusion.
            mMap.ChangeEntry(mRock, mJazz, mMusic, "Fusion");

            string path;
            Assert.True(mMap.TryBuildPath(mLive, out path));
            Assert.Equal(@"E:\Music\Jazz\Fusion\Live", path);
            Assert.Equal(mRock, mMap.FilePathToFRN(@"E:\Music\Jazz\Fusion"));
            Assert.Equal(Guid.Empty, mMap.FilePathToFRN(@"E:\Music\Rock"));

            // The moved folder is now a child of Jazz: mapping Jazz with sub folders reaches it.
            mMap.MapDirectory(@"E:\Music\Jazz", true);
            Assert.True(mMap.DoICare(mRock));

            var blues = Guid.NewGuid();
            mMap.AddEntryWithReverseLookup(new CacheEntry(mMusic, blues, "Blues"));
            Assert.Equal(blues, mMap.FilePathToFRN(@"E:\Music\Blues"));

            mMap.Remove(blues);
            Assert.False(mMap.Contains(blues));
            Assert.Equal(Guid.Empty, mMap.FilePathToFRN(@"E:\Music\Blues"));
        }

        [Fact]
        public void RenamingAFolderMovesTheLookupOfItsSubFoldersToTheNewPath()
        {
            mMap.ChangeEntry(mMusic, mRoot, mRoot, "Audio");

            Assert.Equal(mLive, mMap.FilePathToFRN(@"E:\Audio\Rock\Live"));
            Assert.Equal(mJazz, mMap.FilePathToFRN(@"E:\Audio\Jazz"));
            Assert.Equal(Guid.Empty, mMap.FilePathToFRN(@"E:\Music\Rock\Live"));
            Assert.Equal(5, mMap.ReverseLookupCount());
        }
    }
}
