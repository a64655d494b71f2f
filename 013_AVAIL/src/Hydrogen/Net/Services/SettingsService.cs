using System;
using System.IO;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Answers questions about this machine's set-up for the desktop.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        #region methods
        /// <summary>
        /// A local or network file-system path is bad when neither a file nor a folder is found
        /// there (a drive or share that is not connected counts as not found). Addresses with a
        /// scheme other than file, and paths that are not rooted (such as dynamic paths), are
        /// left alone.
        /// </summary>
        public bool IsBadPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            if (Uri.TryCreate(path, UriKind.Absolute, out var uri))
            {
                if (!uri.IsFile)
                {
                    return false;
                }

                path = uri.LocalPath;
            }

            try
            {
                if (!Path.IsPathRooted(path))
                {
                    return false;
                }

                return !File.Exists(path) && !Directory.Exists(path);
            }
            catch (ArgumentException)
            {
                // Characters no path can hold.
                return true;
            }
        }
        #endregion
    }
}
