// Plain stand-in for the BITS transfer API (SharpBits.Base): only the members Avail.Sync calls.
// The transfer service keeps jobs for the machine; this stand-in keeps them for the process.
using System;
using System.Collections.Generic;

namespace SharpBits.Base
{
    public class BitsManager
    {
        private static readonly Dictionary<Guid, BitsJob> allJobs = new Dictionary<Guid, BitsJob>();
        private Dictionary<Guid, BitsJob> jobs = new Dictionary<Guid, BitsJob>();

        public event EventHandler<BitsInterfaceNotificationEventArgs> OnInterfaceError;
        public event EventHandler<NotificationEventArgs> OnJobAdded;
        public event EventHandler<ErrorNotificationEventArgs> OnJobError;
        public event EventHandler<NotificationEventArgs> OnJobModified;
        public event EventHandler<NotificationEventArgs> OnJobRemoved;
        public event EventHandler<NotificationEventArgs> OnJobTransferred;

        /// <summary>
        /// The jobs found by the last EnumJobs, and the ones this manager created since.
        /// </summary>
        public Dictionary<Guid, BitsJob> Jobs
        {
            get { return jobs; }
        }

        /// <summary>
        /// Reads the jobs that exist now; their notifications come to this manager from then on.
        /// </summary>
        public void EnumJobs()
        {
            lock (allJobs)
            {
                jobs = new Dictionary<Guid, BitsJob>(allJobs);
                foreach (var job in jobs.Values)
                {
                    job.Manager = this;
                }
            }
        }

        /// <summary>
        /// The job starts suspended; Resume starts its transfer.
        /// </summary>
        public BitsJob CreateJob(string displayName, JobType jobType)
        {
            var job = new BitsJob(this, displayName, jobType);
            lock (allJobs)
            {
                allJobs.Add(job.JobId, job);
                jobs[job.JobId] = job;
            }
            OnJobAdded?.Invoke(this, new NotificationEventArgs(job));
            return job;
        }

        internal void Remove(BitsJob job)
        {
            lock (allJobs)
            {
                allJobs.Remove(job.JobId);
                jobs.Remove(job.JobId);
            }
            OnJobRemoved?.Invoke(this, new NotificationEventArgs(job));
        }

        internal void NotifyModified(BitsJob job)
        {
            if ((job.NotificationFlags & NotificationFlags.JobModification) != 0)
            {
                OnJobModified?.Invoke(this, new NotificationEventArgs(job));
            }
        }

        internal void NotifyTransferred(BitsJob job)
        {
            if ((job.NotificationFlags & NotificationFlags.JobTransferred) != 0)
            {
                OnJobTransferred?.Invoke(this, new NotificationEventArgs(job));
            }
        }

        internal void NotifyError(BitsJob job, BitsError error)
        {
            if ((job.NotificationFlags & NotificationFlags.JobError) != 0)
            {
                OnJobError?.Invoke(this, new ErrorNotificationEventArgs(job, error));
            }
        }
    }
}
