// Plain stand-in for the SyreRo thumbnail readers: the thumbnail part (docProps/thumbnail.*) that an
// Office Open XML package (docx, pptx, xlsx) may hold.
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SyreRo
{
    public static class microsoftThumb
    {
        /// <summary>
        /// Returns null when the package has no thumbnail part.
        /// </summary>
        public static Image thumbnailGrabber(string filePath, bool small)
        {
            using (var archive = ZipFile.OpenRead(filePath))
            {
                var entry = archive.Entries.FirstOrDefault(e =>
                    e.FullName.StartsWith("docProps/thumbnail.", StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    return null;
                }
                using (var stream = entry.Open())
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return ImageFit.Fit(ImageFit.Decode(ms.ToArray(), 0), small);
                }
            }
        }
    }
}
