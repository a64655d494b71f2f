/*
 * Upload job for a channel preview image. It carries the job, account and channel ids and the
 * image location, and is serialized to JSON without the CloudService instance but with its type
 * name. ProcessJob and ProcessJobError pass the job to CloudService for upload or error logging,
 * so CloudService must be set before either is called.
 */
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Hydrogen.Net.Core.Models.Cloud
{
    public class UploadChannelPreviewImageJob : IUploadItem
    {
        public string FullPath { get; set; }
        /// <summary>
        /// Defaults to one item per job unless a caller sets it.
        /// </summary>
        public int JobItemCount { get; set; } = 1;
        public Guid JobId { get; set; }
        public Guid JobStatusId { get; set; }
        public Guid AccountId { get; set; }

        public Guid ChannelId { get; set; }

        public JobContextBase JobContext { get; set; }

        public string PreviewImageLocation { get; set; }

        /// <summary>
        /// Each job gets its own folder, the system temp path plus "avail-thumbnails" plus JobId.
        /// It is rebuilt on every read.
        /// </summary>
        public string TempPath { get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "avail-thumbnails", JobId.ToString()); } }

        [JsonIgnore]
        public ICloudService CloudService { get; set; }

        /// <summary>
        /// Assembly-qualified name, so the service type can be found again later. Null when
        /// CloudService is null.
        /// </summary>
        public string CloudServiceType { get { return CloudService?.GetType().AssemblyQualifiedName; } }

        public string PayloadType { get; set; }

        public Task ProcessJob()
        {
            // new CancellationToken() can never be cancelled, so the upload cannot be stopped
            // through this token.
            return CloudService.PerformChannelPreviewImageJobUpload(this, new CancellationToken());
        }

        public Task ProcessJobError(Exception ex)
        {
            return CloudService.LogUploadItemError(this, ex, new CancellationToken());
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
