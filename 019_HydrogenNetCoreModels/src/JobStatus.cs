/*
 * Reports progress of an indexing job for one channel, with status, message, job counts and
 * completion percentage.
 */
using System;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class JobStatus
    {
        public Guid ChannelId { get; set; }
        public IndexJobStatusEnum JobStatusEnum { get; set; }
        public Guid JobStatusId { get; set; }
        public string StatusMessage { get; set; }
        public string JobType { get; set; }
        public Guid JobItemId { get; set; }
        public int TotalJobs { get; set; }
        public string ChannelName { get; set; }
        public int PercentageComplete { get; set; }
        public DateTime DateCreated { get; set; }
        public bool IsUploadJob { get; set; }


    }
}
