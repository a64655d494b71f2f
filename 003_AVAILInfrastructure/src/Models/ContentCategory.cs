using System;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// A category as assigned to related content, with its position in Sort.
    /// </summary>
    public class ContentCategory
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("sort")]
        public int Sort { get; set; }

        [JsonProperty("visibility_state")]
        public VisibilityState VisibilityState { get; set; }
    }
}
