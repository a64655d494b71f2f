/*
 * Maps a JSON error body onto three strings; the JsonProperty attributes bind the keys error,
 * error_description and error_code.
 */
using Newtonsoft.Json;

namespace Hydrogen.Net.Core.Models
{
    public class JsonError
    {
        #region Auto-Generated Properties

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }

        [JsonProperty("error_code")]
        public string ErrorCode { get; set; }

        #endregion
    }
}
