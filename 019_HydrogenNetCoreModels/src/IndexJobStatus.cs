using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// Provides information about the Index job(status)
  /// </summary>
  public class IndexJobStatus : IIndexJobStatus
  {
    /// <summary>
    /// The assigned ID of the Job for which this status belongs
    /// </summary>
    public Guid JobID { get; set; }

    /// <summary>
    /// Provides the current status of the IndexJob represented by this object
    /// </summary>
    public IndexJobStatusEnum JobStatus { get; set; }

    /// <summary>
    /// An integer representing the percentage the job has completed
    /// </summary>
    public Int32 PercentComplete { get; set; }

    /// <summary>
    /// Extra(descriptive) text to provide additional information on the current status of the job
    /// </summary>
    public string StatusMessage { get; set; }

    /// <summary>
    /// The ID of the Channel to which the associated job is publishing
    /// </summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    /// The Display name of the channel to which the associated job is publishing
    /// </summary>
    public string ChannelName { get; set; }

    /// <summary>
    /// The data of job creation.
    /// </summary>
    public DateTime DateCreated { get; set; }
  }
}
