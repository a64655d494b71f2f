/*
 * Reads the embedded preview of files mapped under rfa, rvt, rft and rte.
 * CLRThumbnailLibrary.RevitThumb fills a byte buffer and its size. The method then skips to the
 * first PNG signature and hands the rest to Resizer.ResizeToBitmap.
 */
using Microsoft.WindowsAPICodePack.Shell;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Windows;

namespace FinalProductThumbnail
{
    public class revitThumb
    {
        static int FindPngSignature(byte[] array)
        {
            // These are the first three bytes of the standard PNG signature: 0x89, 'P', 'N'. When
            // no match is found the method returns 0, the same as a match at the start.
            const int pngBeginFirst = 137;
            const int PngEndThird = 78;
            const int pngSecond = 80;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == pngBeginFirst)
                {
                    if (array[i + 1] == pngSecond && array[i + 2] == PngEndThird)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }
        public static Image thumbnailGetter(string fileName, bool small)
        {
            int retSize = 0;
            CLRThumbnailLibrary clrLib = new CLRThumbnailLibrary();
            byte[] retBytes = null;
            bool retVal = clrLib.RevitThumb(fileName, ref retSize, ref retBytes); // retSize and retBytes are updated in "CLR" library memory

            if (retVal && retBytes != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    int firstPng = FindPngSignature(retBytes);
                    // For example, a signature at 40 in a 1000-byte result writes the 960 bytes
                    // from index 40 onward.
                    ms.Write(retBytes, firstPng, retSize - firstPng);

                    return  Resizer.ResizeToBitmap(ms, small);
                }          
            }

            return null;
        }
    }
}
