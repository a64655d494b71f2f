/*
 * Describes one thumbnail upload job for a channel's content, run through a cloud service and
 * stored as JSON. The service object is left out, and its type name is written in its place.
 */
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Hydrogen.Net.Core.Models
{
    public class UploadThumbnailJob : IUploadItem
    {
        public string FullPath { get; set; }
        public Guid JobId { get; set; }
        public Guid JobStatusId { get; set; }
        public Guid AccountId { get; set; }
		public JobContextBase JobContext { get; set; }
        public Content Content { get; set; }
		public Guid ChannelId { get; set; }
        public string ChannelName { get; set; }
        public int JobItemCount { get; set; }

        /// <summary>
        /// Needed by ProcessJob and ProcessJobError; unset, both throw NullReferenceException.
        /// </summary>
        [JsonIgnore]
        public ICloudService CloudService { get; set; }
        /// <summary>
        /// Null when CloudService is null, including during Serialize.
        /// </summary>
        public string CloudServiceType { get { return this.CloudService?.GetType().AssemblyQualifiedName; } }

        /// <summary>
        /// Same folder scheme as PublishJob, so jobs of both kinds share a path when their JobIds
        /// match.
        /// </summary>
        public string TempPath { get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "avail-thumbnails", this.JobId.ToString()); } }

        public string PayloadType { get; set; }

        public Task ProcessJob() => this.CloudService.PerformThumbnailJobUpload(this);

        public Task ProcessJobError(Exception ex) => this.CloudService.LogUploadItemError(this, ex);

        /// <summary>
        /// Read-only CloudServiceType and TempPath are written too, but cannot be set back when the
        /// JSON is read.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
