using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// Where the thumbnail generator writes images and where the content window finds them:
    /// one folder per source project (named by its title) under the thumbnail location the desktop
    /// app sends, with one subfolder per category ("Families", "System Families", "Views",
    /// "Drafting Views", "Sheets"). A family image is named after the family; a view image is
    /// named by the host's image export, which ends the name with " - " and the view name (for a
    /// sheet, its number, " - " and its name).
    /// </summary>
    public static class RevitThumbnail
    {
        private const string IMAGE_EXTENSION = ".png";

        /// <summary>
        /// The file name of the source file without extension; the document title when no path is
        /// given.
        /// </summary>
        public static string GetSourceProjectTitle(Document document, string filepath)
        {
            return string.IsNullOrEmpty(filepath)
                ? Path.GetFileNameWithoutExtension(document.Title)
                : Path.GetFileNameWithoutExtension(filepath);
        }

        /// <summary>
        /// Every image under the project's thumbnail folder; empty when there is none.
        /// </summary>
        public static List<string> BuildThumbnailList(Document document, string projectTitle)
        {
            var directory = GetProjectDirectory(projectTitle);
            if (directory == null || !Directory.Exists(directory))
            {
                return new List<string>();
            }
            return Directory.GetFiles(directory, "*" + IMAGE_EXTENSION, SearchOption.AllDirectories).ToList();
        }

        /// <summary>
        /// Characters that cannot stand in a file name become "-".
        /// </summary>
        public static string CleanFileName(string filename)
        {
            return string.Join("-", filename.Split(Path.GetInvalidFileNameChars()));
        }

        public static string GetFamilyImagePath(Document document, string projectTitle, string subDirectory, Element family)
        {
            return Path.Combine(GetProjectDirectory(projectTitle) ?? string.Empty, subDirectory, CleanFileName(family.Name) + IMAGE_EXTENSION);
        }

        /// <summary>
        /// The image the export wrote for this view when there is one, otherwise the path an image
        /// of it would get.
        /// </summary>
        public static string GetViewImagePath(Document document, string projectTitle, string subDirectory, View view)
        {
            var directory = Path.Combine(GetProjectDirectory(projectTitle) ?? string.Empty, subDirectory);
            var nameEnd = GetViewImageNameEnd(view);
            if (Directory.Exists(directory))
            {
                var existing = Directory.GetFiles(directory, "*" + nameEnd).FirstOrDefault();
                if (existing != null)
                {
                    return existing;
                }
            }
            return Path.Combine(directory, projectTitle + nameEnd);
        }

        /// <summary>
        /// The family's image among the thumbnails, or null.
        /// </summary>
        public static string FindFamilyImagePath(Document document, string projectTitle, List<string> thumbnails, string subDirectory, Element family)
        {
            if (family == null || thumbnails == null)
            {
                return null;
            }
            var path = GetFamilyImagePath(document, projectTitle, subDirectory, family);
            return thumbnails.FirstOrDefault(x => string.Equals(x, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The view's image among the thumbnails, or null.
        /// </summary>
        public static string FindViewImagePath(Document document, string projectTitle, List<string> thumbnails, string subDirectory, View view)
        {
            if (view == null || thumbnails == null)
            {
                return null;
            }
            var directory = Path.Combine(GetProjectDirectory(projectTitle) ?? string.Empty, subDirectory);
            var nameEnd = GetViewImageNameEnd(view);
            return thumbnails.FirstOrDefault(x =>
                string.Equals(Path.GetDirectoryName(x), directory, StringComparison.OrdinalIgnoreCase)
                && x.EndsWith(nameEnd, StringComparison.OrdinalIgnoreCase));
        }

        private static string GetProjectDirectory(string projectTitle)
        {
            var location = RevitApp.Credentials?.ThumbnailLocation;
            return string.IsNullOrEmpty(location) ? null : Path.Combine(location, projectTitle);
        }

        private static string GetViewImageNameEnd(View view)
        {
            var name = view is ViewSheet sheet ? sheet.SheetNumber + " - " + sheet.Name : view.Name;
            return " - " + CleanFileName(name) + IMAGE_EXTENSION;
        }
    }
}
