namespace System.IO
{
    internal static class StringExtension
    {
        /// <summary>
        /// True when the path is the base path or lies below it, comparing whole folder names
        /// without regard to case: C:\Music\Rock is a sub path of C:\Music, C:\MusicOld is not.
        /// </summary>
        public static bool IsSubPathOf(this string path, string basePath)
        {
            string normalizedPath = path.TrimEnd('\\') + "\\";
            string normalizedBase = basePath.TrimEnd('\\') + "\\";

            return normalizedPath.StartsWith(normalizedBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
