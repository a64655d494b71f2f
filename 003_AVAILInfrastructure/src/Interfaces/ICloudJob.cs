namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A job that needs a cloud service to run; the service is set on the job before ProcessJob is
    /// called.
    /// </summary>
    public interface ICloudJob : IJob
    {
        /// <summary>
        /// Gets or sets the cloud service.
        /// </summary>
        /// <value>
        /// The cloud service.
        /// </value>
        ICloudService CloudService { get; set; }
    }
}
