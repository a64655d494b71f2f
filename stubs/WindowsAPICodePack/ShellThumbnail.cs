// Plain stand-in for the Windows shell code pack: the thumbnail of a file. There is no shell here, so
// a thumbnail exists only for files that System.Drawing can decode (the image itself); the icon is
// the file's associated icon.
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum ShellThumbnailFormatOption
    {
        Default,
        ThumbnailOnly,
        IconOnly
    }

    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        public ShellThumbnailFormatOption FormatOption { get; set; }

        /// <summary>
        /// With ThumbnailOnly this throws when the file has no thumbnail, as the shell does.
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                if (FormatOption == ShellThumbnailFormatOption.IconOnly)
                {
                    return Icon.ToBitmap();
                }

                var thumbnail = ReadThumbnail();
                if (thumbnail != null)
                {
                    return thumbnail;
                }
                if (FormatOption == ShellThumbnailFormatOption.ThumbnailOnly)
                {
                    throw new InvalidOperationException($"The file {_path} has no thumbnail.");
                }
                return Icon.ToBitmap();
            }
        }

        public Icon Icon
        {
            get { return Icon.ExtractAssociatedIcon(_path); }
        }

        private Bitmap ReadThumbnail()
        {
            try
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(_path)))
                using (var image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
            catch (ArgumentException)
            {
                // Not an image System.Drawing can decode.
                return null;
            }
        }
    }
}
