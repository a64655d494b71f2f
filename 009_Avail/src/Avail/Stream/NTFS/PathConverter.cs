using Avail.Stream.NTFS.Windows;
using Common.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AVAIL.Infrastructure;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// A collection of methods for path conversion
    /// </summary>
    public static class PathConverter
    {
        /// <summary>
        /// This map is shared process wide and is safe for concurrent use; keys are local paths
        /// with no trailing backslash.
        /// </summary>
        private static ConcurrentDictionary<string, string> mResolvedPathMap = new ConcurrentDictionary<string, string>();

        private static readonly ILog LOG = LogManager.GetLogger("PathConversion");

        [Obsolete("This is used in Stream v1 and should be removed for v2")]
        public static bool TryConvertUNCToLocalPath(DirectoryInfo UNCPath, out string LocalPath)
        {
            bool conversionSuccessful = false;

            LocalPath = String.Empty;

            Tuple<string, string> serverAndNetworkShare;

            //we need to get the UNC path
            if (!UNCPath.TryGetUNCServerAndNetworkFolder(out serverAndNetworkShare))
            {
                return false;
            }

            //grab the other folders from the path
            string[] subfolders;
            if (!UNCPath.TryGetUNCFoldersArray(out subfolders))
            {
                return false;
            }

            Netapi32.SHARE_INFO_502 shareInfo;
            // bufPtr's starting value is overwritten by the out argument before it is read.
            IntPtr bufPtr = (IntPtr)Marshal.SizeOf(typeof(Netapi32.SHARE_INFO_502));
            try
            {
                if (Netapi32.NetShareGetInfo(serverAndNetworkShare.Item1, serverAndNetworkShare.Item2, 502, out bufPtr) == 0)
                {
                    shareInfo = (Netapi32.SHARE_INFO_502)Marshal.PtrToStructure(bufPtr, typeof(Netapi32.SHARE_INFO_502));
                    LocalPath = shareInfo.shi502_path.TrimEnd('\\');

                    // Index 2 onward skips the server and share parts of the UNC path, which the
                    // share's local path replaces.
                    for (int i = 2; i < subfolders.Length; i++)
                    {
                        LocalPath += "\\" + subfolders[i];
                    }
                    LocalPath += "\\";

                    LOG.DebugFormat("Converted UNC path \"{0}\" to local path \"{1}\"", UNCPath, LocalPath);
                    conversionSuccessful = true;
                }
                else
                {
                    LocalPath = null;
                    LOG.DebugFormat("Failed to convert UNC form path \"{0}\" to local path", UNCPath);
                    conversionSuccessful = false;
                }
            }
            catch (Exception ex)
            {
                LOG.Debug(ex);
            }
            finally
            {
                // The buffer is freed in every case, including after a failed call.
                Netapi32.NetApiBufferFree(bufPtr);
            }

            return conversionSuccessful;
        }

        /// <summary>
        /// Attempts to convert a path that is from a mapped UNC into a UNC.
        /// </summary>
        /// <param name="MappedPath">The mapped path.</param>
        /// <param name="UNCPath">The UNC path.</param>
        /// <returns>True if it converted successfully, false otherwise.</returns>
        public static bool TryConvertMappedNetworkToUNC(string MappedPath, out string UNCPath)
        {
            // 234 is the Win32 ERROR_MORE_DATA code. The first call passes a too-small buffer only
            // to learn the needed length.
            const int MoreData = 234;

            IntPtr intPtr = IntPtr.Zero;
            UNCPath = null;
            int length = 0;

            int returnValue;
            while ((returnValue = MPR.WNetGetUniversalName(MappedPath, MPR.UNIVERSAL_NAME_INFO_LEVEL, (IntPtr)IntPtr.Size, ref length)) != MoreData)
            {
                //Something happend trying to get the UNC form
                LOG.DebugFormat("Failed to convert drive-based path \"{0}\" to a UNC (Windows Error: {1})", MappedPath, returnValue);
                return false;
            }
            
            intPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(length);

            if ((returnValue = MPR.WNetGetUniversalName(MappedPath, MPR.UNIVERSAL_NAME_INFO_LEVEL, intPtr, ref length)) != MPR.NO_ERROR)
            {
                //Something happend trying to get the UNC form
                LOG.DebugFormat("Failed to convert drive-based path \"{0}\" to a UNC (Windows Error: {1})", MappedPath, returnValue);
                // On this early return the allocated buffer is not freed.
                return false;
            }

            // UNIVERSAL_NAME_INFO starts with a pointer to the string, so the text is read from
            // one pointer size past the start and cut at the first null.
            UNCPath = Marshal.PtrToStringAuto(new IntPtr(intPtr.ToInt64() + IntPtr.Size), length);
            UNCPath = UNCPath.Substring(0, UNCPath.IndexOf('\0'));

            Marshal.FreeCoTaskMem(intPtr);

            LOG.DebugFormat("NEW STREAM DIRECTORY: Converted drive-based path \"{0}\" to its UNC form \"{1}\"", MappedPath, UNCPath);
            
            return true;
        }

        /// <summary>
        /// Determines whether [is a mapped path] [the specified path].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///   <c>true</c> if [is a mapped path] [the specified path]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAMappedPath(string path)
        {
            bool retVal = false;
            // The first segment before a backslash, such as "Z:", is compared to mapped drive
            // names without regard to case.
            string rootPath = path.Split('\\')[0];

            using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("select * from Win32_MappedLogicalDisk"))
            {
                foreach (System.Management.ManagementObject mo in searcher.Get())
                {
                    //case insensitive comparison for driveletter
                    if (String.Compare(rootPath, mo["Name"].ToString(), true) == 0)
                    {
                        retVal = true;
                        break;
                    }
                }
            }

            return retVal;
        }

        [Obsolete("This is used in Stream v1 and should be removed for v2")]
        public static void MapLocalToResolvedPath(string localPath, string UNCPath)
        {
            string trimmedPath = localPath.TrimEnd('\\');

            // The first mapping for a local path wins; later calls with the same path are ignored.
            if (!mResolvedPathMap.ContainsKey(trimmedPath))
            {
                if (mResolvedPathMap.TryAdd(trimmedPath, UNCPath))
                {
                    LOG.DebugFormat("Mapped local path \"{0}\" to the resolved UNC path \"{1}\" for lookups", trimmedPath, UNCPath);
                }
            }
        }

        [Obsolete("This is used in Stream v1 and should be removed for v2")]
        public static bool TryGetAssociatedPathFromLocalPath(string serverName, string localPath, out string resolvedPath)
        {
            resolvedPath = null;

            var isDeletedSourceFile = localPath.Contains(@"$RECYCLE.BIN");

            if (isDeletedSourceFile)
            {
                // Recycle bin paths are mapped to the server's C$ admin share by trimming leading
                // 'C' and ':' characters.
                resolvedPath = $@"\\{serverName}\{"C$"}{localPath.TrimStart('C', ':')}";
            }
            else
            {
                // The first matching prefix wins, and the dictionary's enumeration order is not
                // fixed.
                foreach (var associatedPath in mResolvedPathMap)
                {
                    if (localPath.IsSubPathOf(associatedPath.Key))
                    {
                        resolvedPath = associatedPath.Value + localPath.Substring(associatedPath.Key.Length);
                        LOG.DebugFormat("Retrieved UNC Path \"{0}\" from local path \"{1}\"", resolvedPath, localPath);
                        break;
                    }
                }
            }

            return resolvedPath != null;
        }

        /// <summary>
        /// Attempts to convert a path to its corresponding.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="localPath">The local path.</param>
        /// <returns>True if it converted successfull, false otherwise.</returns>
        [Obsolete("This is used in Stream v1 and should be removed for v2")]
        public static bool TryConvertPathToLocalPath(string path, out string localPath)
        {
            bool conversionSuccessful = true;

            string unc = path;
            // If mapped drive conversion fails, the method returns false with a null local path.
            if (IsAMappedPath(path) && !TryConvertMappedNetworkToUNC(path, out unc))
            {
                //failed to convert 
                localPath = null;
                return false;
            }

            if (!TryConvertUNCToLocalPath(new DirectoryInfo(unc), out localPath))
            {
                //failed to convert
                conversionSuccessful = false;
            }

            return conversionSuccessful;
        }

        /// <summary>
        /// Determines whether [is valid directory] [the specified path].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="namespaceServer">The namespace server.</param>
        /// <returns>0 if the path starts with a backslash or is a mapped path; 1 otherwise.</returns>
        public static int IsValidStreamPath(string path, string namespaceServer)
        {
            // 0 means the path is accepted (UNC style or a mapped drive); 1 means it is rejected.
            if (path.StartsWith(@"\") || IsAMappedPath(path))
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Attempts to retrieve the appropriate path to save to the database
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="includeSubPaths"></param>
        /// <returns></returns>
        public static IStreamDefinitionDirectory DetermineStreamPathToSave(string originalPath, bool includeSubPaths)
        {
            string pathToSave = originalPath;
            //attempt to resolve the DFSN path
            if (IsAMappedPath(originalPath))
            {
                // If conversion fails, the original path is passed on to Dfs.GetSharePath.
                if (!TryConvertMappedNetworkToUNC(originalPath, out pathToSave))
                {
                    pathToSave = originalPath;
                }
            }

            pathToSave = Dfs.GetSharePath(pathToSave);
            return new StreamDefinitionDirectory(originalPath, pathToSave, includeSubPaths);
        }
    }
}
