using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Common.Logging;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Runs cloud upload jobs one after another on a background worker, in the order pushed. A
    /// job without a cloud service is given this manager's. A failed job is handed its error
    /// (ProcessJobError) and the queue goes on.
    /// </summary>
    public class JobQueueManager : IJobQueueManager
    {
        private static readonly ILog LOG = LogManager.GetLogger("Hydrogen.Net");

        private readonly ConcurrentQueue<IUploadItem> _jobs = new ConcurrentQueue<IUploadItem>();
        private readonly SemaphoreSlim _pending = new SemaphoreSlim(0);
        private readonly ICloudService _cloudService;

        public JobQueueManager(ICloudService cloudService)
        {
            _cloudService = cloudService;
            Task.Run(ProcessJobsAsync);
            IsInitialized = true;
        }

        public bool IsInitialized { get; private set; }

        public void PushJobToQueue(IUploadItem job)
        {
            if (job.CloudService == null)
                job.CloudService = _cloudService;

            _jobs.Enqueue(job);
            _pending.Release();
        }

        private async Task ProcessJobsAsync()
        {
            while (true)
            {
                await _pending.WaitAsync().ConfigureAwait(false);
                if (!_jobs.TryDequeue(out var job))
                    continue;

                try
                {
                    await job.ProcessJob().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    try
                    {
                        await job.ProcessJobError(ex).ConfigureAwait(false);
                    }
                    catch (Exception error)
                    {
                        LOG.Error($"Cloud job {job.JobId} failed and its error could not be handled", error);
                    }
                }
            }
        }
    }
}
