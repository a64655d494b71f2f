/*
 * Describes one content item for the search index. It carries hash, titles and dates, plus deltas:
 * channels and tags to add or to remove, locations, metadata and a thumbnail. JSON converters let
 * interface-typed members deserialize into the concrete index models here.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Interfaces.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    public class IndexContent : IIndexContent
    {
        public virtual Guid Id { get; set; }
        public virtual DateTime DateCreated { get; set; }
        public virtual DateTime DateModified { get; set; }
        public virtual string SHA256Hash { get; set; }
        public virtual string Title { get; set; }
        public virtual string DisplayTitle { get; set; }
        /// <summary>
        /// ConcreteListTypeConverter turns each JSON element into an IndexChannel, because the
        /// IIndexChannel interface cannot be instantiated.
        /// </summary>
        [JsonConverter(typeof(AVAIL.Infrastructure.ConcreteListTypeConverter<IIndexChannel, IndexChannel>))]
        public virtual IList<IIndexChannel> ChannelsToAdd { get; set; }
        [JsonConverter(typeof(AVAIL.Infrastructure.ConcreteListTypeConverter<IIndexChannel, IndexChannel>))]
        public virtual IList<IIndexChannel> ChannelsToRemove { get; set; }
        [JsonConverter(typeof(ConcreteListTypeConverter<IIndexTag, IndexTag>))]
        public virtual IList<IIndexTag> TagsToAdd { get; set; }
        [JsonConverter(typeof(ConcreteListTypeConverter<IIndexTag, IndexTag>))]
        public virtual IList<IIndexTag> TagsToRemove { get; set; }
        [JsonConverter(typeof(AVAIL.Infrastructure.ConcreteListTypeConverter<IIndexLocation, IndexLocation>))]
        public virtual IList<IIndexLocation> Locations { get; set; }
        public virtual Metadata Metadata { get; set; }
        /// <summary>
        /// The single-object converter makes the thumbnail deserialize as IndexThumbnail.
        /// </summary>
        [JsonConverter(typeof(AVAIL.Infrastructure.ConcreteTypeConverter<IndexThumbnail>))]
        public virtual IIndexThumbnail Thumbnail { get; set; }
        public virtual Guid AccountId { get; set; }

        /// <summary>
        /// Every list and Metadata start empty rather than null, so callers may add to them at
        /// once. Thumbnail is not set and stays null until assigned.
        /// </summary>
        public IndexContent()
        {
            ChannelsToAdd = new List<IIndexChannel>();
            ChannelsToRemove = new List<IIndexChannel>();
            TagsToAdd = new List<IIndexTag>();
            TagsToRemove = new List<IIndexTag>();
            Locations = new List<IIndexLocation>();
            Metadata = new Metadata();
        }
    }
}
