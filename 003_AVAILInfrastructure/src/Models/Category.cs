using System;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// A related-content category of the account.
    /// </summary>
    public class Category
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("visibility_state")]
        public VisibilityState VisibilityState { get; set; }
    }
}
