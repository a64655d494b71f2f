// Plain stand-in for the SyreRo thumbnail readers: for these CAD and 3D formats it gives the preview
// image embedded in the file where that preview is a PNG or JPEG, and null otherwise.
using System.Drawing;

namespace SyreRo
{
    public static class DwgThumbnailGetter
    {
        public static Image DwgToImage(string filePath, bool small)
        {
            return CommonThumbnailGetter.GetFirstJpegOrPng(filePath, small);
        }
    }

    public static class dwfThumb
    {
        public static Image thumbnailGrabber(string filePath, bool small)
        {
            return CommonThumbnailGetter.GetFirstJpegOrPng(filePath, small);
        }
    }

    public static class DgnCelGetter
    {
        public static Image thumbnailGetterDgnCel(string filePath, bool small)
        {
            return CommonThumbnailGetter.GetFirstJpegOrPng(filePath, small);
        }
    }

    public static class MaxGetter
    {
        public static Image thumbnailFromMax(string filePath, bool small)
        {
            return CommonThumbnailGetter.GetFirstJpegOrPng(filePath, small);
        }
    }

    public static class RhinoThumbnailGetter
    {
        public static Image ThreedmThumbnailGetter(string filePath, bool small)
        {
            return CommonThumbnailGetter.GetFirstJpegOrPng(filePath, small);
        }
    }
}
