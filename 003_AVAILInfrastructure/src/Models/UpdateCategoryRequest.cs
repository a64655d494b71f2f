using System;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// New name and visibility for an existing category, picked by Id.
    /// </summary>
    public class UpdateCategoryRequest
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("visibility_state")]
        public VisibilityState VisibilityState { get; set; }
    }
}
