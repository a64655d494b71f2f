/*
 * Builds the temporary folder paths used for upgrades, with one folder per Revit version and one
 * subfolder per cleaned id. It also turns identifiers into single path segments and bumps a
 * trailing hyphen counter on names. GetTempUpgradePath can create its folders on request.
 */
using Avail.RevitPlugin.UI.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Avail.RevitPlugin.UI.Utils
{
    public static class PathUtils
    {
        public static string GetTempPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp");
        }

        public static string GetTempUpgradeDirectory()
        {
            return Path.Combine(GetTempPath(), @"PRIRAVIO.Revit", RevitApp.RevitVersion.ToString());
        }

        public static string GetTempUpgradePath(string id, string filename, bool createDirectory = false)
        {
            string filepath = Path.Combine(GetTempPath(), @"PRIRAVIO.Revit", RevitApp.RevitVersion.ToString(), CleanFilename(id), filename);

            if (createDirectory)
            {
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(filepath));
            }

            return filepath;
        }

        /// <summary>
        /// Replaces each invalid file-name character, plus both slash kinds, with a hyphen, so an
        /// id like a/b becomes a-b and cannot add extra folder levels.
        /// </summary>
        public static string CleanFilename(string fileName)
        {
            var invalidPathChars = Path.GetInvalidFileNameChars().ToList();
            invalidPathChars.Add('\\');
            invalidPathChars.Add('/');
            return invalidPathChars.Aggregate(fileName, (current, c) => current.Replace(c.ToString(), "-"));
        }

        /// <summary>
        /// Adds or increments a trailing hyphen number: report becomes report-1, report-4 becomes
        /// report-5, and a-b stays a-b-1. A trailing number too large for int makes int.Parse
        /// throw.
        /// </summary>
        public static string Increment(string input)
        {
            Regex numberAtEnd = new Regex(@"-(\d+)$");
            var match = numberAtEnd.Match(input);

            if (match.Success)
            {
                var whatWeCareAbout = match.Groups[1].Value;
                var number = int.Parse(whatWeCareAbout);
                var everythingElse = input.Substring(0, match.Index);
                return $"{everythingElse}-{number + 1}";
            }
            else
            {
                return input + "-1";
            }
        }
    }
}
