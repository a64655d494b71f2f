namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Job queue manager created to use a system service to run cloud job processing.
    /// The original implementation dotnet channel relied on the system service AVAIL.Model.Cloud.JobManager.CloudJobManagerService
    /// written in frameworks 3.5.  This interface allows the same functionality to be incorporated into the 
    /// AVAIL.CloudUploader.Service running in net 6.0.
    /// </summary>
    public interface IJobQueueManager
    {
        /// <summary>
        /// Adds an upload job to the queue.
        /// </summary>
        void PushJobToQueue(IUploadItem job);

        /// <summary>
        /// Jobs should only be pushed once this is true.
        /// </summary>
        bool IsInitialized { get; }
    }
}
