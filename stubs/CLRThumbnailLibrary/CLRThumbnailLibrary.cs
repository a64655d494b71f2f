// Plain stand-in for the CLR thumbnail library: reads the preview stream of a host (CAD) file, which
// is an OLE compound file, with OpenMcdf.
using System.IO;
using OpenMcdf;

public class CLRThumbnailLibrary
{
    /// <summary>
    /// The root stream that holds the preview: a header followed by the PNG image.
    /// </summary>
    public const string PREVIEW_STREAM = "RevitPreview4.0";

    /// <summary>
    /// On success retBytes holds the whole preview stream and retSize its length. Returns false
    /// when the file has no preview stream.
    /// </summary>
    public bool RevitThumb(string fileName, ref int retSize, ref byte[] retBytes)
    {
        using (var root = RootStorage.OpenRead(fileName))
        {
            if (!root.TryOpenStream(PREVIEW_STREAM, out var stream))
            {
                return false;
            }
            using (stream)
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                retBytes = ms.ToArray();
                retSize = retBytes.Length;
            }
        }
        return true;
    }
}
