// Plain stand-in for the SyreRo thumbnail readers: decoding and sizing shared by the readers.
using System.Drawing;
using System.IO;

namespace SyreRo
{
    internal static class ImageFit
    {
        /// <summary>
        /// Decodes an image from bytes into a Bitmap that no longer needs the bytes.
        /// </summary>
        public static Image Decode(byte[] data, int offset)
        {
            using (var stream = new MemoryStream(data, offset, data.Length - offset))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// Scales down so the longer side is at most 256 (small) or 1024 pixels, keeping the ratio.
        /// </summary>
        public static Image Fit(Image image, bool small)
        {
            int biggestSide = small ? 256 : 1024;
            if (image.Width <= biggestSide && image.Height <= biggestSide)
            {
                return image;
            }
            double scale = (double)biggestSide / System.Math.Max(image.Width, image.Height);
            int width = System.Math.Max(1, (int)(image.Width * scale));
            int height = System.Math.Max(1, (int)(image.Height * scale));
            var result = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.Clear(Color.White);
                graphics.DrawImage(image, 0, 0, width, height);
            }
            image.Dispose();
            return result;
        }
    }
}
