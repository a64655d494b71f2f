namespace AVAIL.Infrastructure.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Runs index jobs; its dependent services are set through properties before ProcessIndexJob is
    /// called.
    /// </summary>
    public interface IIndexContentService
    {
        /// <summary>
        /// Gets or sets the analytics service.
        /// </summary>
        /// <value>
        /// The analytics service.
        /// </value>
        IAnalyticsService AnalyticsService { get; set; }

        /// <summary>
        /// Gets or sets the channel service.
        /// </summary>
        /// <value>
        /// The channel service.
        /// </value>
        IChannelService ChannelService { get; set; }

        /// <summary>
        /// Gets or sets the synchronization service.
        /// </summary>
        /// <value>
        /// The synchronization service.
        /// </value>
        ISynchronizationService SynchronizationService { get; set; }

        /// <summary>
        /// Gets or sets the addin service.
        /// </summary>
        /// <value>
        /// The addin service.
        /// </value>
        IAddinService AddinService { get; set; }

        /// <summary>
        /// Processes the index job.
        /// </summary>
        /// <param name="job">The local job.</param>
        void ProcessIndexJob(IIndexJob job);

        /// <summary>
        /// Gets the file types.
        /// </summary>
        /// <param name="itemsToScan">The items to scan.</param>
        /// <returns></returns>
        Dictionary<string, int> GetFileTypes(List<string> itemsToScan);
    }
}
