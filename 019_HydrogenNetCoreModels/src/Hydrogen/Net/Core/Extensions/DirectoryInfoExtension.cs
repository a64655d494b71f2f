/*
 * Reports a directory's drive type. A path beginning with two backslashes counts as Network;
 * otherwise the first drive whose root name prefixes the full path supplies the type, or Unknown
 * if no drive matches.
 */
using System;
using System.IO;
using System.Linq;

namespace Hydrogen.Net.Core.Extensions
{
    static class DirectoryInfoExtension
    {
        public static DriveType DriveType(this DirectoryInfo @this)
        {
            if (@this.FullName.StartsWith(@"\\", StringComparison.InvariantCultureIgnoreCase)) return System.IO.DriveType.Network;
            return DriveInfo.GetDrives().Where(i => @this.FullName.StartsWith(i.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault()
                ?.DriveType ?? System.IO.DriveType.Unknown;
        }
    }
}
