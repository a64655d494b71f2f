using System;
using System.IO;
using System.Linq;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Recognises image files and image addresses by their extension.
    /// </summary>
    public static class ImageUtilities
    {
        private static readonly string[] IMAGE_EXTENSIONS = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff", ".ico" };

        /// <summary>
        /// An existing file with an image extension.
        /// </summary>
        public static bool IsFileImagePath(string path)
        {
            return !string.IsNullOrWhiteSpace(path) && File.Exists(path) && IsValidImageType(path);
        }

        /// <summary>
        /// A path or address (query string ignored) that ends in an image extension.
        /// </summary>
        public static bool IsValidImageType(string pathOrUrl)
        {
            if (string.IsNullOrWhiteSpace(pathOrUrl))
            {
                return false;
            }

            var path = Uri.TryCreate(pathOrUrl, UriKind.Absolute, out var uri) && !uri.IsFile ? uri.AbsolutePath : pathOrUrl;
            try
            {
                return IMAGE_EXTENSIONS.Contains(Path.GetExtension(path).ToLowerInvariant());
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
