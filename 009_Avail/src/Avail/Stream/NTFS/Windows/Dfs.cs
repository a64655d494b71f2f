using System;
using System.Runtime.InteropServices;
using Common.Logging;

namespace Avail.Stream.NTFS.Windows
{
    /// <summary>
    /// Resolves DFS namespace paths to the share that holds them (Windows only).
    /// </summary>
    internal static class Dfs
    {
        private static readonly ILog LOG = LogManager.GetLogger("PathConversion");

        /// <summary>
        /// Replaces the DFS root or link a path lies in with the active share behind it, e.g.
        /// \\corp\files\music\rock becomes \\fs01\music\rock. A path outside DFS comes back as it is.
        /// </summary>
        public static string GetSharePath(string path)
        {
            IntPtr buffer;
            int result = Netapi32.NetDfsGetClientInfo(path, null, null, 3, out buffer);
            if (result != Netapi32.NERR_Success)
            {
                LOG.DebugFormat("\"{0}\" is not a DFS path (Windows Error: {1})", path, result);
                return path;
            }

            try
            {
                var info = (Netapi32.DFS_INFO_3)Marshal.PtrToStructure(buffer, typeof(Netapi32.DFS_INFO_3));
                int storageSize = Marshal.SizeOf(typeof(Netapi32.DFS_STORAGE_INFO));

                for (int i = 0; i < info.NumberOfStorages; i++)
                {
                    var storage = (Netapi32.DFS_STORAGE_INFO)Marshal.PtrToStructure(IntPtr.Add(info.Storage, i * storageSize), typeof(Netapi32.DFS_STORAGE_INFO));
                    if ((storage.State & Netapi32.DFS_STORAGE_STATE_ACTIVE) != 0)
                    {
                        // The entry path may come back with one leading backslash or two.
                        int entryLength = info.EntryPath.TrimStart('\\').Length + 2;
                        string rest = path.Length > entryLength ? path.Substring(entryLength) : string.Empty;
                        string sharePath = string.Format(@"\\{0}\{1}{2}", storage.ServerName, storage.ShareName, rest);

                        LOG.DebugFormat("Resolved DFS path \"{0}\" to \"{1}\"", path, sharePath);
                        return sharePath;
                    }
                }

                return path;
            }
            finally
            {
                Netapi32.NetApiBufferFree(buffer);
            }
        }
    }
}
