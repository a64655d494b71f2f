/*
 * Produces a thumbnail for a file path as a Base64-encoded PNG string. GetThumbnail lowercases the
 * text after the last dot and looks it up in _mappings to choose a format-specific reader. If no
 * reader matches, or the reader returns null, it falls back to the shell thumbnail from
 * BaseThumbnailGetter. Any exception is written to the console and triggers the same shell
 * fallback. Null is returned only when that fallback yields no image.
 */
using SyreRo;
using BaseThumbnailRetriever;
using System.IO;
using System;
using System.Drawing;
using System.Reflection;
using System.Security.Policy;
using System.Collections.Generic;

namespace FinalProductThumbnail
{
    public class ThumbnailGetter
    {
        /// <summary>
        /// Keys are lower case because the extension is lowercased before lookup. Every reader must
        /// match ThumbnailReader and may return null.
        /// </summary>
        Dictionary<string, ThumbnailReader> _mappings = new Dictionary<string, ThumbnailReader>
            {
                { "rfa", revitThumb.thumbnailGetter },
                { "rvt", revitThumb.thumbnailGetter },
                { "rft", revitThumb.thumbnailGetter },
                { "rte", revitThumb.thumbnailGetter },
                { "jpg",  MagickDraw.ToImage},
                { "png",  MagickDraw.ToImage},
                { "tiff", MagickDraw.ToImage},
                { "tif",  MagickDraw.ToImage},
                { "jpeg", MagickDraw.ToImage},
                { "jpe",  MagickDraw.ToImage},
                { "gif",  MagickDraw.ToImage },
                { "bmp",  MagickDraw.ToImage},
                { "psd",  MagickDraw.ToImage},
                { "emf",  MagickDraw.ToImage},
                {"svg" ,  MagickDraw.ToImage },
                {"tga", MagickDraw.tgaImage },
                {"skp",  CommonThumbnailGetter.GetFirstJpegOrPng},
                {"rpc", CommonThumbnailGetter.GetFirstJpegOrPng},
                {"pat", PatDraw.PatToImage},
                { "dwg", DwgThumbnailGetter.DwgToImage },
                { "docx", microsoftThumb.thumbnailGrabber },
                { "pptx", microsoftThumb.thumbnailGrabber },
                { "xlsx", microsoftThumb.thumbnailGrabber },
                { "dwf", dwfThumb.thumbnailGrabber },
                { "dxf", DxfDraw.DxfThumbnail },
                { "dgn", DgnCelGetter.thumbnailGetterDgnCel },
                { "cel", DgnCelGetter.thumbnailGetterDgnCel },
                { "max", MaxGetter.thumbnailFromMax},
                {"pdf", PdfGetter.PDFThumbnailGetter },
                {"3dm", RhinoThumbnailGetter.ThreedmThumbnailGetter }
            };
        /// <summary>
        /// The folder holding the executing assembly, computed once when the type is first
        /// initialized.
        /// </summary>
        public static string _dllLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public string GetThumbnail(string filePath, bool small = true)
        {
            try
            {
                // "C:\a\Model.RVT" gives "rvt". With no dot, LastIndexOf returns -1 and the whole
                // path, lowercased, becomes the lookup key.
                var curExt = filePath.Remove(0, filePath.LastIndexOf(".") + 1).ToLower();

                Image image = null;
                if (_mappings.TryGetValue(curExt, out var func))
                {
                    image = func.Invoke(filePath, small);

                }

                if (image is null)
                {
                    // Passes false, so the pulldown read-and-wait step is skipped.
                    image = BaseThumbnailGetter.GetThumbnail(filePath, false);
                }

                return ConvertImageTostring(image);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // An exception thrown by this second shell call is not caught here and reaches the
                // caller.
                Image fallbackImage = BaseThumbnailGetter.GetThumbnail(filePath, false);
                if (fallbackImage != null)
                {
                    return ConvertImageTostring(fallbackImage);
                }
            }
            return null;
        }

        private string ConvertImageTostring(Image image)
        {
            string returnString = string.Empty;
            using (MemoryStream memStream = new MemoryStream())
            {
                // The output is always encoded as PNG, whatever the source format.
                image.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);
                returnString = Convert.ToBase64String(memStream.ToArray());
            }
            return returnString;
        }

        /// <summary>
        /// Every _mappings target must match this signature. The small flag from GetThumbnail is
        /// passed as isSmall.
        /// </summary>
        private delegate Image ThumbnailReader(string filepath, bool isSmall);
    }
}
