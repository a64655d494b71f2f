namespace System.IO
{
    internal static class DirectoryInfoExtension
    {
        private static readonly ushort _MAX_PATH = 255;
        /// <summary>
        /// Hidden directories are rejected as well as paths of 255 characters or more; the string
        /// overload below checks length only.
        /// </summary>
        public static bool IsWithinLimits(this DirectoryInfo @this)
        {
            // Only MAX_PATH minus 1 characters + '\0' are allowed
            return !(@this.FullName.Length >= DirectoryInfoExtension._MAX_PATH)
                    && (@this.Attributes & FileAttributes.Hidden) == 0;
        }

        public static bool IsWithinLimits(string fullDirectoryName)
        {
            // Only MAX_PATH minus 1 characters + '\0' are allowed
            return !(fullDirectoryName.Length >= DirectoryInfoExtension._MAX_PATH);
        }

        /// <summary>
        /// Splits a UNC path into its parts: server, share, then each folder below the share.
        /// False when the path is not of the form \\server\share.
        /// </summary>
        public static bool TryGetUNCFoldersArray(this DirectoryInfo @this, out string[] folders)
        {
            folders = null;
            string path = @this.FullName;

            if (!path.StartsWith(@"\\"))
                return false;

            string[] parts = path.Substring(2).TrimEnd('\\').Split('\\');
            if (parts.Length < 2 || parts[0].Length == 0 || parts[1].Length == 0)
                return false;

            folders = parts;
            return true;
        }

        /// <summary>
        /// Gets the server (Item1) and share (Item2) of a UNC path.
        /// </summary>
        public static bool TryGetUNCServerAndNetworkFolder(this DirectoryInfo @this, out Tuple<string, string> serverAndShare)
        {
            serverAndShare = null;
            string[] folders;

            if (!@this.TryGetUNCFoldersArray(out folders))
                return false;

            serverAndShare = Tuple.Create(folders[0], folders[1]);
            return true;
        }
    }
}
