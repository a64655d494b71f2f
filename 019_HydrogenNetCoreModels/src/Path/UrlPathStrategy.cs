/*
 * Accepts the newest location when it is a valid web URL or an existing local .url shortcut file.
 * Path is the URL itself or, for a shortcut, the URL read from the file, with YouTube links
 * rewritten into the shared embed form.
 */
using Hydrogen.Net.Core.Extensions;
using AVAIL.Infrastructure.Interfaces;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Hydrogen.Net.Core.Models.Path
{
    public class UrlPathStrategy : BrowsablePathStrategyBase
    {
        public UrlPathStrategy()
        {
        }
        public UrlPathStrategy(IContent content) : base(content)
        {
        }

        public override object Path
        {
            get
            {
                if (_path == null)
                {
                    _path = GetPath(_location.Value);
                }
                return _path;
            }
        }

        /// <summary>
        /// Runs the same test on a given location without using _location. A non-null location must
        /// have a non-null Value.
        /// </summary>
        public bool CanHandle(ILocation location)
        {
            return location != null && (IsValidURL(location.Value) || IsLocalPath(location.Value.ToLower()));
        }

        public override bool CanHandle(IContent content, out ILocation location)
        {
            location = null;
            // IsLocalPath receives the lower-cased value here, so a ".URL" extension also passes
            // its ".url" check.
            var result = _location != null && (IsValidURL(_location.Value) || IsLocalPath(_location.Value.ToLower()));

            if (result)
            {
                location = _location;
            }

            return result;
        }

        private string GetPath(string path)
        {
            var thePath = path;
            // Web URLs pass through unchanged; only existing .url files are opened and read.
            if (IsLocalPath(path))
            {
                thePath = GetUrlFromFile(path);
            }

            return thePath;
        }

        private bool IsLocalPath(string path)
        {
            try
            {
                // All three must hold: a file URI, ".url" anywhere in the text, and an existing
                // file. A relative or malformed path makes Uri throw, which counts as false.
                return new Uri(path).IsFile
                    && path.Contains(".url")
                    && File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool IsValidURL(string path)
        {
            if (path.Contains("s3") && path.Contains("amazonaws"))
            {
                return false;
            }

            return path.IsValidUrl();
        }

        private string GetUrlFromFile(string path)
        {
            var url = path;
            try
            {
                // Takes the first line starting with "URL=". If the file cannot be read, the path
                // itself is returned.
                foreach (var line in File.ReadAllLines(path))
                {
                    if (line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
                    {
                        url = line.Substring("URL=".Length);
                        url = CheckYoutubeUrl(url);
                        break;
                    }
                }
            }
            catch { }
            return url;
        }

        private string CheckYoutubeUrl(string url)
        {
            string clean = url;
            // The link is rewritten only when the pattern matches and yields an 11-character id;
            // otherwise the URL is returned as read.
            if (!string.IsNullOrEmpty(url) && _youtubeRegex.Match(url).Success)
            {
                string id = GetVideoId(url);
                if (!string.IsNullOrEmpty(id))
                {
                    clean = string.Format(_youtubeEmbedUrl, id);
                }
            }

            return clean;
        }

        private string GetVideoId(string url)
        {
            Match match = _youtubeRegex.Match(url);
            // A failed match has empty groups, so it fails the length test and returns null.
            if (match == null || match.Groups[7].Length != 11)
                return null;

            return match.Groups[7].Value;
        }
    }
}
