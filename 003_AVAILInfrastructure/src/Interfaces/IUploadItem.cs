namespace AVAIL.Infrastructure.Interfaces
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// A queued cloud upload. The CloudService must be set before ProcessJob or ProcessJobError
    /// is called; Serialize writes the job as JSON with PayloadType naming its kind.
    /// </summary>
    public interface IUploadItem
    {
        Guid JobId { get; set; }

        Guid JobStatusId { get; set; }

        Guid AccountId { get; set; }

        string FullPath { get; set; }

        int JobItemCount { get; set; }

        string TempPath { get; }

        string PayloadType { get; set; }

        ICloudService CloudService { get; set; }

        string CloudServiceType { get; }

        Task ProcessJob();

        Task ProcessJobError(Exception ex);

        string Serialize();
    }
}
