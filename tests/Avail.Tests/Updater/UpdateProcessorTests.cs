using System;
using System.Diagnostics;
using System.IO;
using Avail.Updater;
using Newtonsoft.Json;
using Xunit;

namespace Avail.Tests.Updater
{
    /// <summary>
    /// Runs UpdateProcessor in an application domain whose config, like the updater's App.config, names
    /// the update feed (BeaconUpdateFeed) that the Beacon stand-in answers from.
    /// </summary>
    public class UpdateProcessorTests : IDisposable
    {
        private const string ProductGuid = "5d0c4f2e-2b7a-4c55-9c4e-0a6f3e1b9d21";

        private readonly string mFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly int mProjectId = new Random().Next(100000, int.MaxValue);
        private readonly AppDomain mDomain;

        public UpdateProcessorTests()
        {
            Directory.CreateDirectory(mFolder);
            mDomain = ConfiguredDomain.WithAppSettings("updater", mFolder, ("BeaconUpdateFeed", Path.Combine(mFolder, "feed.json")));
        }

        public void Dispose()
        {
            AppDomain.Unload(mDomain);
            Directory.Delete(mFolder, true);
            if (Directory.Exists(InstallsFolder()))
            {
                Directory.Delete(InstallsFolder(), true);
            }
        }

        [Fact]
        public void FindsOnlyAnUpdateNewerThanTheRunningVersion()
        {
            WriteFeed("2.1.0.0", "AvailSetup.exe");

            Assert.True(NewProcessor().CheckForUpdates("64", ProductGuid, "2.0.5.0"));
            Assert.False(NewProcessor().CheckForUpdates("64", ProductGuid, "2.1.0.0"));
            Assert.False(NewProcessor().CheckForUpdates("32", ProductGuid, "2.0.5.0"));
        }

        [Fact]
        public void SeesADownloadedInstallerAsALocalUpdate()
        {
            // Any file with a version resource serves as the installer; the feed offers that version.
            var installer = typeof(JsonConvert).Assembly.Location;
            WriteFeed(FileVersionInfo.GetVersionInfo(installer).FileVersion, "AvailSetup.exe");
            var processor = NewProcessor();

            Assert.True(processor.CheckForUpdates("64", ProductGuid, "1.0.0.0"));
            Assert.False(processor.IsLocalUpdate);

            Directory.CreateDirectory(InstallsFolder());
            File.Copy(installer, Path.Combine(InstallsFolder(), "AvailSetup.exe"));

            Assert.True(processor.CheckForUpdates("64", ProductGuid, "1.0.0.0"));
            Assert.True(processor.IsLocalUpdate);
        }

        [Fact]
        public void DownloadsAgainOverAnInstallerWithoutAVersion()
        {
            // A file left without a version resource (a cut-off download) is no local update.
            WriteFeed("2.1.0.0", "AvailSetup.exe");
            Directory.CreateDirectory(InstallsFolder());
            File.WriteAllText(Path.Combine(InstallsFolder(), "AvailSetup.exe"), "partial");
            var processor = NewProcessor();

            Assert.True(processor.CheckForUpdates("64", ProductGuid, "2.0.5.0"));
            Assert.False(processor.IsLocalUpdate);
        }

        [Fact]
        public void RefusesAnInstallerNameOutsideTheInstallsFolder()
        {
            WriteFeed("2.1.0.0", Path.Combine("..", "..", "AvailSetup.exe"));

            Assert.Throws<InvalidOperationException>(
                () => NewProcessor().CheckForUpdates("64", ProductGuid, "2.0.5.0"));
        }

        private Processor NewProcessor()
        {
            return mDomain.CreateInstance<Processor>();
        }

        private string InstallsFolder()
        {
            return AVAIL.Infrastructure.Utility.Environment.AvailAppData("Updater", "Installs", mProjectId.ToString());
        }

        private void WriteFeed(string version, string fileName)
        {
            var feed = new[]
            {
                new
                {
                    GUID = ProductGuid,
                    Architecture = "64",
                    Version = version,
                    ProjectId = mProjectId,
                    Project = new { Name = "Avail" },
                    Install = new { Filename = fileName, DownloadUrl = "http://127.0.0.1:1/AvailSetup.exe" }
                }
            };
            File.WriteAllText(Path.Combine(mFolder, "feed.json"), JsonConvert.SerializeObject(feed));
        }

        /// <summary>
        /// An UpdateProcessor inside the test's application domain.
        /// </summary>
        public class Processor : MarshalByRefObject
        {
            private readonly UpdateProcessor mProcessor = new UpdateProcessor();

            public bool IsLocalUpdate => mProcessor.IsLocalUpdate;

            public bool CheckForUpdates(string architecture, string guid, string version)
            {
                return mProcessor.CheckForUpdates(architecture, guid, version);
            }
        }
    }
}
