/*
 * Holds the segments read from one source file. SourceFileID reparses the file name as a GUID on
 * every read.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Avail.Sync.DataStore.RefData
{
    public class SegmentSourceFile
    {
        public string SourceFileFullPath;
        /// <summary>
        /// Throws when the path is null or the file name without extension is not a GUID.
        /// </summary>
        public Guid SourceFileID => Guid.Parse(Path.GetFileNameWithoutExtension(SourceFileFullPath));

        public List<MessageSegment> Segments = new List<MessageSegment>();
    }
}
