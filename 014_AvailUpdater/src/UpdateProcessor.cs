/*
 * Asks the beacon service about one application and keeps the single result. It then checks
 * whether a matching installer already sits in the per-project installs folder. CheckForUpdates
 * must run first, because Download and Install read UpdateInfo to build the path
 * Updater/Installs/ProjectId/Filename. Each such path goes through EnsureInsideFolder, so a file
 * name from the server cannot point outside that folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ArchVision.Beacon;
using AVAIL.Infrastructure.Utility;
using System.Net;

namespace Avail.Updater
{
    public class UpdateProcessor
    {
        public bool CheckForUpdates(string architecture, string guid, string version)
        {
            var query = new UpdateQuery();
            query.Architecture = architecture;
            query.GUID = guid;
            query.Version = version;
            // .Result blocks until the service raises its results event.
            var updates = mBeaconService.CheckAvailableUpdatesAsync(new[] { query }).Result;
            // Zero or several results count as no update, and UpdateInfo keeps whatever value it
            // had before.
            if(updates.Count() != 1)
                return false;

            UpdateInfo = updates[0];

            // The return value is not needed; the call is made to set IsLocalUpdate.
            IsUpdateAlreadyDownloaded();

            return true;
        }

        private bool IsUpdateAlreadyDownloaded()
        {
            IsLocalUpdate = false;

            string fileName = EnsureInsideFolder(
                AVAIL.Infrastructure.Utility.Environment.AvailAppData(
                    "Updater", "Installs", UpdateInfo.ProjectId.ToString ()),
                AVAIL.Infrastructure.Utility.Environment.AvailAppData(
                    "Updater", "Installs", UpdateInfo.ProjectId.ToString (), UpdateInfo.Install.Filename));
            if (File.Exists(fileName))
            {
                var fileInfo = FileVersionInfo.GetVersionInfo(fileName);
                if (!string.IsNullOrEmpty(fileInfo.FileVersion) &&
                    CompareVersions(fileInfo.FileVersion, UpdateInfo.Ver.FileVersion()) >= 0)
                {
                    IsLocalUpdate = true;
                }
            }

            return IsLocalUpdate;
        }

        public void Download()
        {
            string folderName = AVAIL.Infrastructure.Utility.Environment.AvailAppData(
                "Updater", "Installs", UpdateInfo.ProjectId.ToString ());
            if (!Directory.Exists(folderName))
                Directory.CreateDirectory(folderName);

            var baseFileName = EnsureInsideFolder(folderName, Path.Combine(folderName, UpdateInfo.Install.Filename));

            WebClient client = new WebClient();
            client.DownloadFile(UpdateInfo.Install.DownloadUrl, baseFileName);
        }

        public void Install()
        {
            string fileName = EnsureInsideFolder(
                AVAIL.Infrastructure.Utility.Environment.AvailAppData(
                    "Updater", "Installs", UpdateInfo.ProjectId.ToString ()),
                AVAIL.Infrastructure.Utility.Environment.AvailAppData(
                    "Updater", "Installs", UpdateInfo.ProjectId.ToString (), UpdateInfo.Install.Filename));
            if (File.Exists(fileName))
            {
                // Install it.
                Process.Start(new ProcessStartInfo(fileName));
            }
        }

        private static string EnsureInsideFolder(string folderName, string fileName)
        {
            // The trailing separator stops a sibling folder such as Installs\123 from matching
            // Installs\12 by prefix.
            string fullFolder = Path.GetFullPath(folderName)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullFile = Path.GetFullPath(fileName);
            // The comparison ignores case, matching how Windows treats paths.
            if (!fullFile.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Installer file name is outside of the installs folder.");
            return fullFile;
        }

        private int CompareVersions(string strA, string strB)
        {
            // Each string must parse as a Version, or the constructor throws.
            var versionA = new System.Version(strA);
            var versionB = new System.Version(strB);
            return versionA.CompareTo(versionB);
        }

        public bool IsLocalUpdate { get; private set; }
        public UpdateQuery UpdateQuery { get; private set; }
        public UpdateInfo UpdateInfo { get; private set; }

        Service mBeaconService = new Service();
    }
}
