using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace Hydrogen.Net.Core.Models.Path
{
    internal class LocalFilePathStrategy : BrowsablePathStrategyBase
    {
        /// <summary>
        /// The entries are lowercase and are compared with a lower-cased extension, so "Report.PDF"
        /// gives ".pdf" and matches.
        /// </summary>
        protected readonly HashSet<string> SUPPORTED_FILETYPES = new HashSet<string>() {
            ".pdf",
            ".gif", ".mp4", ".wmv", ".wma", ".mpg", ".m3u",
            ".webp", ".ico", ".tif", ".tiff", ".apng", ".svg",
            ".avi", ".m4a", ".mp3", ".wav",
            ".txt", ".json", ".html", ".xml", ".css", ".js", ".cs"
        };

        protected static readonly string PATH_FMT = "file:///{0}";

        public LocalFilePathStrategy()
        {
        }
        public LocalFilePathStrategy(IContent content) : base(content)
        {
        }

        public override object Path
        {
            get
            {
                if (_path == null)
                {
                    _path = $"{string.Format(PATH_FMT, _location.Value)}";
                }
                return _path;
            }
        }

        public override bool CanHandle(IContent content, out ILocation location)
        {
            location = null;
            // A null _location, or a value that FileInfo rejects, ends in the catch and returns
            // false.
            try
            {
                FileInfo fi = new FileInfo(_location.Value);
                string ext = fi.Extension.ToLowerInvariant();

                bool result = SUPPORTED_FILETYPES.Contains(ext);
                if (result)
                {
                    location = _location;
                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
