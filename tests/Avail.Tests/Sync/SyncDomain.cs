using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AVAIL.Infrastructure.Interfaces.Services;
using Avail.Sync;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Packaging;
using Xunit;

namespace Avail.Tests.Sync
{
    /// <summary>
    /// The tests that use the machine's sync queue folders run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class SyncQueueCollection
    {
        public const string Name = "Avail.Sync queue folders";
    }

    /// <summary>
    /// An application domain whose config holds the appSettings the sync library reads: a client
    /// with sync on, and the remote folders of the packager.
    /// </summary>
    public sealed class SyncDomain : IDisposable
    {
        private readonly AppDomain mDomain;

        public SyncDomain()
        {
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
            mDomain = ConfiguredDomain.WithAppSettings("sync", Folder,
                ("IsClient", "true"),
                ("ListenInterval", "5"),
                ("Sync", "true"),
                ("TransmitDirectoryRemote", Path.Combine(Folder, "remote", "transmit")),
                ("ReceiveDirectoryRemote", Path.Combine(Folder, "remote", "receive")));
            Runner = mDomain.CreateInstance<SyncRunner>();
        }

        public string Folder { get; }

        public SyncRunner Runner { get; }

        public void Dispose()
        {
            AppDomain.Unload(mDomain);
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Deletes the queue files that hold the given user's segments.
        /// </summary>
        public static void DeleteQueueFiles(string userId)
        {
            foreach (var folder in new[] { MessageSegment.DIR_OUTBOUND_CHANGES, MessageSegment.DIR_REGISTRATIONS }
                                   .Select(MessageSegment.BuildDirectory).Where(Directory.Exists))
            {
                foreach (var file in Directory.GetFiles(folder, "*." + MessageSegment.PREPROCESS_FILE_EXTENSION)
                                              .Where(f => File.ReadAllText(f).Contains(userId)))
                {
                    File.Delete(file);
                }
            }
        }
    }

    /// <summary>
    /// Runs the library's calls inside the SyncDomain; segments cross over in their queue-file form.
    /// </summary>
    public class SyncRunner : MarshalByRefObject
    {
        public void PostChange(string agentId, string userId, Guid objectKey, string name, string value)
        {
            var sync = DataSyncController.Instance;
            sync.PostChanges(agentId, userId, objectKey, 1, new Dictionary<string, string> { { name, value } });
            // Stopping flushes the posting buffer to its queue file.
            sync.StopService();
        }

        public bool LoadConflict(Guid objectKey)
        {
            return DataSyncController.Instance.LoadConflict(objectKey, out _, out _, out _, out _, out _, out _);
        }

        public void RegisterApp(string appId, string userId)
        {
            DataSyncController.Instance.RegisterApp(appId, userId);
        }

        /// <summary>
        /// Writes the segments to a transmit file the way the packager builds one.
        /// </summary>
        public string WriteTransmitFile(string fileName, string[] segments)
        {
            using (var file = DCSFileMgr.Instance.CreateTransmitFile(fileName))
            {
                foreach (var segment in segments)
                {
                    file.WriteLine(segment);
                }
            }
            return Path.Combine(Constants.TransmitDirectory, fileName);
        }

        public string[] UnpackFile(string path, Guid accountId)
        {
            var packager = new PackageController { MasterService = new Accounts(accountId) };
            var read = new List<string>();
            packager.UnpackFile(new FileInfo(path), 1, segments => read.AddRange(segments.Select(MessageSegment.Serialize)));
            return read.ToArray();
        }

        private class Accounts : IMasterService
        {
            private readonly Guid mAccountId;

            public Accounts(Guid accountId)
            {
                mAccountId = accountId;
            }

            public Guid GetAccountId(Guid userId)
            {
                return mAccountId;
            }
        }
    }
}
