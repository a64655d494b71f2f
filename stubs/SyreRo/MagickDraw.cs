// Plain stand-in for the SyreRo thumbnail readers: raster images through System.Drawing.
using System.Drawing;
using System.IO;

namespace SyreRo
{
    public static class MagickDraw
    {
        /// <summary>
        /// Throws for a format System.Drawing cannot decode.
        /// </summary>
        public static Image ToImage(string filePath, bool small)
        {
            return ImageFit.Fit(ImageFit.Decode(File.ReadAllBytes(filePath), 0), small);
        }

        /// <summary>
        /// This stand-in has no TGA decoder: it gives null, so the caller uses its fallback.
        /// </summary>
        public static Image tgaImage(string filePath, bool small)
        {
            return null;
        }
    }
}
