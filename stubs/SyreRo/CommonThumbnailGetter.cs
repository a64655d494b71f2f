// Plain stand-in for the SyreRo thumbnail readers: the first PNG or JPEG image embedded in a file.
using System.Drawing;
using System.IO;

namespace SyreRo
{
    public static class CommonThumbnailGetter
    {
        private static readonly byte[] PNG_SIGNATURE = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly byte[] JPEG_SIGNATURE = { 0xFF, 0xD8, 0xFF };

        /// <summary>
        /// Returns null when the file holds no PNG or JPEG signature.
        /// </summary>
        public static Image GetFirstJpegOrPng(string filePath, bool small)
        {
            var data = File.ReadAllBytes(filePath);
            for (int i = 0; i < data.Length; i++)
            {
                if (StartsWith(data, i, PNG_SIGNATURE) || StartsWith(data, i, JPEG_SIGNATURE))
                {
                    return ImageFit.Fit(ImageFit.Decode(data, i), small);
                }
            }
            return null;
        }

        private static bool StartsWith(byte[] data, int offset, byte[] signature)
        {
            if (offset + signature.Length > data.Length)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[offset + i] != signature[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
