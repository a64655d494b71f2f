using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Scales an image file (or an image at a web address) and saves the result. A single given
    /// side keeps the aspect ratio; the saved format follows the target's extension (PNG when it
    /// names no known image format).
    /// </summary>
    public class ImageResizing
    {
        private Image _image;

        public ImageResizing(string filePath)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(filePath)))
            {
                _image = new Bitmap(Image.FromStream(stream));
            }
        }

        public ImageResizing(Uri url)
        {
            using (var client = new WebClient())
            using (var stream = new MemoryStream(client.DownloadData(url)))
            {
                _image = new Bitmap(Image.FromStream(stream));
            }
        }

        public ImageResizing Resize(int? width = null, int? height = null)
        {
            var targetWidth = width ?? (height.HasValue ? (int)Math.Round(_image.Width * (double)height.Value / _image.Height) : _image.Width);
            var targetHeight = height ?? (width.HasValue ? (int)Math.Round(_image.Height * (double)width.Value / _image.Width) : _image.Height);
            var resized = new Bitmap(Math.Max(1, targetWidth), Math.Max(1, targetHeight));
            using (var graphics = Graphics.FromImage(resized))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(_image, 0, 0, resized.Width, resized.Height);
            }
            _image.Dispose();
            _image = resized;
            return this;
        }

        public void Save(string filePath)
        {
            _image.Save(filePath, FormatOf(filePath));
        }

        private static ImageFormat FormatOf(string filePath)
        {
            switch (Path.GetExtension(filePath)?.ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".bmp":
                    return ImageFormat.Bmp;
                case ".gif":
                    return ImageFormat.Gif;
                case ".tif":
                case ".tiff":
                    return ImageFormat.Tiff;
                default:
                    return ImageFormat.Png;
            }
        }
    }
}
