/*
 * Describes one publish upload job that can run itself through a cloud service and be stored as
 * JSON. The service is left out of the JSON, but its type name is written in its place.
 */
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Hydrogen.Net.Core.Models
{
    public class PublishJob : IUploadItem
    {
        public string FullPath { get; set; }
        public Guid JobId { get; set; }
        public Guid JobStatusId { get; set; }
        public Guid AccountId { get; set; }
        public JobContextBase JobContext { get; set; }
        public Content Content { get; set; }
        public int JobItemCount { get; set; }

        /// <summary>
        /// Must be set before ProcessJob or ProcessJobError is called, or they throw
        /// NullReferenceException.
        /// </summary>
        [JsonIgnore]
        public ICloudService CloudService { get; set; }
        /// <summary>
        /// Null when CloudService is null, including during Serialize.
        /// </summary>
        public string CloudServiceType { get { return this.CloudService?.GetType().AssemblyQualifiedName; } }

        public string PayloadType { get; set; }
        public string SourceChannelName { get; set; }
        public Guid SourceChannelId { get; set; }
        public Guid CloudChannelId { get; set; }
        public AVAIL.Infrastructure.ChannelTypeEnum PublishType { get; set; }

        /// <summary>
        /// Each job gets its own folder under the system temp directory, named by JobId.
        /// </summary>
        public string TempPath { get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "avail-thumbnails", this.JobId.ToString()); } }

        public Task ProcessJob() => this.CloudService.PerformPublishJobUpload(this);

        public Task ProcessJobError(Exception ex) => this.CloudService.LogUploadItemError(this, ex);

        /// <summary>
        /// JobContext goes through as JobContextBase, so its Data dictionary and values are written
        /// out too.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
