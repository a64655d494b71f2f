using System;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Status snapshot of an index job; PercentComplete is a percentage.
    /// </summary>
    public interface IIndexJobStatus
    {
        /// <summary>
        /// Gets or sets the job identifier.
        /// </summary>
        /// <value>
        /// The job identifier.
        /// </value>
        Guid JobID { get; set; }

        /// <summary>
        /// Gets or sets the index job status.
        /// </summary>
        /// <value>
        /// The index job status.
        /// </value>
        IndexJobStatusEnum JobStatus { get; set; }

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        /// <value>
        /// The status message.
        /// </value>
        string StatusMessage { get; set; }

        /// <summary>
        /// Gets or sets the percent complete.
        /// </summary>
        /// <value>
        /// The percent complete.
        /// </value>
        int PercentComplete { get; set; }

        /// <summary>
        /// Gets or sets the channel identifier.
        /// </summary>
        /// <value>
        /// The channel identifier.
        /// </value>
        Guid ChannelId { get; set; }

        /// <summary>
        /// Gets or sets the name of the channel.
        /// </summary>
        /// <value>
        /// The name of the channel.
        /// </value>
        string ChannelName { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>
        /// The date created.
        /// </value>
        DateTime DateCreated { get; set; }
    }
}
