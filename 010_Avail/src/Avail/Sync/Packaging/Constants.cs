/*
 * Builds the upload and download folder paths under the ProgramData folder once, when the class is
 * first used.
 */
using System;
using System.IO;

namespace Avail.Sync.Packaging
{
    public static class Constants
    {
        public static string TransmitDirectory = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "Avail", "Synchronization", "Upload");
        public static string ReceiveDirectory = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "Avail", "Synchronization", "Download");
    }
}
