// Plain stand-in for the BITS transfer API (SharpBits.Base): only the members Avail.Sync calls.
// Resume runs the transfer on a worker thread: an upload copies each local file to its remote
// path; a download copies the remote path (or fetches an http/https address) into a temporary
// file that Complete renames to the local name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace SharpBits.Base
{
    public class BitsJob : IDisposable
    {
        private const string TEMP_EXTENSION = ".bits.tmp";
        private readonly List<BitsFileInfo> files = new List<BitsFileInfo>();

        internal BitsJob(BitsManager manager, string displayName, JobType jobType)
        {
            Manager = manager;
            JobId = Guid.NewGuid();
            DisplayName = displayName;
            JobType = jobType;
            State = JobState.Suspended;
            Progress = new JobProgress();
            Files = new List<BitsFileInfo>();
        }

        internal BitsManager Manager { get; set; }

        public Guid JobId { get; private set; }

        public string DisplayName { get; private set; }

        public JobType JobType { get; private set; }

        public JobState State { get; private set; }

        public NotificationFlags NotificationFlags { get; set; }

        public JobProgress Progress { get; private set; }

        /// <summary>
        /// Filled by EnumFiles.
        /// </summary>
        public List<BitsFileInfo> Files { get; private set; }

        public void AddFile(BitsFileInfo file)
        {
            files.Add(file);
        }

        public void EnumFiles()
        {
            Files = new List<BitsFileInfo>(files);
        }

        public void Resume()
        {
            if (State == JobState.Suspended || State == JobState.Error)
            {
                State = JobState.Queued;
                var worker = new Thread(Transfer) { IsBackground = true, Name = "BITS " + DisplayName };
                worker.Start();
            }
        }

        /// <summary>
        /// Hands the transferred files over: a download appears under its local name only now.
        /// </summary>
        public void Complete()
        {
            if (JobType == JobType.Download)
            {
                foreach (var file in files)
                {
                    if (File.Exists(file.LocalName))
                    {
                        File.Delete(file.LocalName);
                    }
                    File.Move(file.LocalName + TEMP_EXTENSION, file.LocalName);
                }
            }
            State = JobState.Acknowledged;
            Manager.Remove(this);
        }

        public void Cancel()
        {
            if (JobType == JobType.Download)
            {
                foreach (var file in files)
                {
                    File.Delete(file.LocalName + TEMP_EXTENSION);
                }
            }
            State = JobState.Cancelled;
            Manager.Remove(this);
        }

        public void Dispose()
        {
        }

        private void Transfer()
        {
            try
            {
                State = JobState.Transferring;
                foreach (var file in files)
                {
                    if (JobType == JobType.Download)
                    {
                        Download(file.RemoteName, file.LocalName + TEMP_EXTENSION);
                        Progress.BytesTotal += (ulong)new FileInfo(file.LocalName + TEMP_EXTENSION).Length;
                    }
                    else
                    {
                        Progress.BytesTotal += (ulong)new FileInfo(file.LocalName).Length;
                        Directory.CreateDirectory(Path.GetDirectoryName(file.RemoteName));
                        File.Copy(file.LocalName, file.RemoteName, true);
                    }
                    Progress.BytesTransferred = Progress.BytesTotal;
                    Manager.NotifyModified(this);
                }
                State = JobState.Transferred;
                Manager.NotifyTransferred(this);
            }
            catch (Exception ex)
            {
                State = JobState.Error;
                Manager.NotifyError(this, new BitsError(ex.Message));
            }
        }

        private static void Download(string remoteName, string tempName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(tempName));
            Uri uri;
            if (Uri.TryCreate(remoteName, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(uri, tempName);
                }
            }
            else
            {
                File.Copy(remoteName, tempName, true);
            }
        }
    }
}
