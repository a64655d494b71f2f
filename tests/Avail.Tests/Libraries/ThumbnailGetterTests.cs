using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FinalProductThumbnail;
using OpenMcdf;
using Xunit;

namespace Avail.Tests.Libraries
{
    public class ThumbnailGetterTests
    {
        [Fact]
        public void PreviewOfAFamilyFileComesBackAsBase64Png()
        {
            // A family file is a compound file whose preview stream holds a header and then a PNG.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rfa");
            byte[] png;
            using (var preview = new Bitmap(64, 32))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(preview))
                {
                    g.Clear(Color.Red);
                }
                preview.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }
            using (var root = RootStorage.Create(path))
            using (var stream = root.CreateStream("RevitPreview4.0"))
            {
                stream.Write(new byte[16], 0, 16);
                stream.Write(png, 0, png.Length);
            }

            try
            {
                var base64 = new ThumbnailGetter().GetThumbnail(path);

                using (var image = Image.FromStream(new MemoryStream(Convert.FromBase64String(base64))))
                {
                    Assert.Equal(ImageFormat.Png.Guid, image.RawFormat.Guid);
                    // Scaled so the longer side is 256 (small), keeping the 2:1 ratio.
                    Assert.Equal(256, image.Width);
                    Assert.Equal(128, image.Height);
                    Assert.Equal(Color.Red.ToArgb(), ((Bitmap)image).GetPixel(128, 64).ToArgb());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
