/*
 * Holds download settings for a channel as a model that Newtonsoft.Json reads and writes under the
 * camel-case keys in its attributes, with ExtensionMap pairing one extension with a list of mapped
 * extensions.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;

namespace Hydrogen.Net.Web.Models
{
    public class ChannelDownloadScheme : IChannelDownloadScheme
    {
        /// <summary>
        /// Defaults to true, so JSON that omits this key turns content instantiation on.
        /// </summary>
        [JsonProperty("instantiateContent")]
        public bool InstantiateContent { get; set; } = true;

        /// <summary>
        /// Starts as an empty dictionary, so it is not null when the JSON omits this key.
        /// </summary>
        [JsonProperty("metadata")]
        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();

        [JsonProperty("strategy")]
        public string Strategy { get; set; }

        [JsonProperty("downloadMethod")]
        public string DownloadMethod { get; set; }

        [JsonProperty("extensionMaps")]
        public ExtensionMap[] ExtensionMaps { get; set; }

        [JsonProperty("keepFolderStructure")]
        public bool KeepFolderStructure { get; set; }

        [JsonProperty("includeThumbnail")]
        public bool IncludeThumbnail { get; set; }

        /// <summary>
        /// This property has no JsonProperty attribute, so Newtonsoft.Json uses its C# name as the
        /// key.
        /// </summary>
        public FolderStructureEnum FolderStructure { get; set; }

        public Guid MetadataId { get; set; }
    }

    public class ExtensionMap
    {
        [JsonProperty("ext")]
        public string Extension { get; set; }

        [JsonProperty("mappings")]
        public string[] MappedExtensions { get; set; }
    }
}
