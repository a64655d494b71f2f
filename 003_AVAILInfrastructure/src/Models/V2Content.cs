/*
 * Content item returned in search results. It extends V2Resource with names, location, hash,
 * flags, source channel, account, images, channels, tags and metadata.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models.Requests;

namespace AVAIL.Infrastructure.Models
{
    public class V2Content : V2Resource
    {
        /// <summary>
        /// Built from Id on each read, so reassigning Id changes the link.
        /// </summary>
        public override string Href => $"/content/{this.Id}/";
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public V2Location Location { get; set; }
        public string Hash { get; set; }
        public bool IsFlagged { get; set; }
        public bool HasRelatedContent { get; set; }
        public bool IsDynamicPath { get; set; }
        public Guid? SourceChannelId { get; set; }
        public Guid AccountId { get; set; }
        /// <summary>
        /// Collections and nested objects default to empty instances, so a newly built item has no
        /// nulls in these properties.
        /// </summary>
        public ContentImage Images { get; set; } = new ContentImage();
        public IList<V2Channel> Channels { get; set; } = new List<V2Channel>();
        public IList<V2Tag> Tags { get; set; } = new List<V2Tag>();
        public Metadata Metadata { get; set; } = new Metadata();
    }
}
