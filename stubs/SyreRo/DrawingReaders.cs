// Plain stand-in for the SyreRo thumbnail readers: these formats need a renderer (hatch patterns,
// DXF drawings, PDF pages) that this stand-in does not have, so each gives null and the caller uses
// its fallback.
using System.Drawing;

namespace SyreRo
{
    public static class PatDraw
    {
        public static Image PatToImage(string filePath, bool small)
        {
            return null;
        }
    }

    public static class DxfDraw
    {
        public static Image DxfThumbnail(string filePath, bool small)
        {
            return null;
        }
    }

    public static class PdfGetter
    {
        public static Image PDFThumbnailGetter(string filePath, bool small)
        {
            return null;
        }
    }
}
