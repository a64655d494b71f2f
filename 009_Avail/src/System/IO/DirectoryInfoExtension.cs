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
    }
}
