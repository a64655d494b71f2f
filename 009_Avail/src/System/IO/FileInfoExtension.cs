namespace System.IO
{
    internal static class FileInfoExtension
    {
        private static readonly ushort _MAX_PATH = 260;
        public static bool IsWithinLimits(this FileInfo @this)
        {
            // https://docs.microsoft.com/en-us/windows/desktop/FileIO/naming-a-file#maximum-path-length-limitation
            // states that the limit is 260 characters. I believe this is a typo, and is meant to be 
            // 259 characters + the null terminator. So anything >= 260 will fail an NTFS operation like
            // FindFirstFile or GetFileAttributes.
            //
            // More details:
            // https://stackoverflow.com/questions/217619/why-the-maximum-path-length-is-259-characters-in-windows
            
            return !(@this.FullName.Length >= FileInfoExtension._MAX_PATH);
        }

        /// <summary>
        /// Checks the name's own length only, not the full path it will end up in.
        /// </summary>
        public static bool IsWithinLimits(string fileName)
        {
            return !(fileName.Length >= FileInfoExtension._MAX_PATH);
        }

        /// <summary>
        /// The two lengths are summed with no separator, so "C:\a" plus "b.txt" counts 9 characters
        /// though the joined path "C:\a\b.txt" has 10.
        /// </summary>
        public static bool IsWithinLimits(string parentFullDirectoryName, string fileName)
        {
            return !((parentFullDirectoryName.Length + fileName.Length) >= FileInfoExtension._MAX_PATH);
        }
    }
}
