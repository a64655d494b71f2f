/*
 * Holds a job context of type AWS that stores the cloud endpoint under the "CloudEndpoint" key, so
 * callers read it back through GetValue<string>.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class AWSCloudContext : JobContextBase
    {
        private const string CLOUD_ENDPOINT = "CloudEndpoint";

        public AWSCloudContext(string cloudEndpoint) : base() 
        {
            this.JobContextType = JobContexts.AWS;
            this.CloudEndpoint = cloudEndpoint;
            // Add is first-write-wins, so this entry is only kept if no earlier entry used the
            // same key.
            this.Add(CLOUD_ENDPOINT, cloudEndpoint);
        }

        private string CloudEndpoint { get; set; }
    }
}
