using System.Text;
using System.Text.RegularExpressions;
using RevitTagGenerator.Helpers;
using RevitTagGenerator.Models;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// What the "BasicFileInfo" stream of a model or family file (an OLE compound file) tells
    /// without the host: the release the file was saved in. Read when the host's own reader fails.
    /// </summary>
    public class BasicFileInfo
    {
        private const string STREAM_NAME = "BasicFileInfo";

        /// <summary>
        /// The release year; Revit2009 when the stream names none.
        /// </summary>
        public RevitVersion Version { get; private set; }

        /// <summary>
        /// The stream's text is UTF-16; the first "Revit" followed by a four-digit year gives the
        /// release. Throws when the file or the stream cannot be read.
        /// </summary>
        public static BasicFileInfo Extract(string filepath)
        {
            var text = OLEReader.GetString(filepath, STREAM_NAME, Encoding.Unicode);
            var match = Regex.Match(text, @"Revit\s+(\d{4})");
            return new BasicFileInfo
            {
                Version = match.Success ? (RevitVersion)int.Parse(match.Groups[1].Value) : RevitVersion.Revit2009
            };
        }
    }
}
