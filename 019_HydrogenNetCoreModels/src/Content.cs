/*
 * Represents a content item with its channels, storage locations, parameters, thumbnail and
 * per-owner metadata, and keeps those collections consistent when data from another item arrives.
 * Copy builds a duplicate that copies each channel, location and parameter, the thumbnail and the
 * metadata through their own Copy methods. Merge folds another item's collections into this one
 * and adds only entries that are not already present. Each Replace method clears its collection
 * and then reuses the matching Merge method. Merge and Replace both set DateModified to the
 * current UTC time instead of taking the incoming value.
 */
using System;
using Avail.Sync.Configuration.Attributes;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using AVAIL.Infrastructure.Interfaces.Strategies;
using Newtonsoft.Json;

namespace Hydrogen.Net.Core.Models
{
    [SyncObject("Content", "Id")]
    public class Content : IContent
    {
        private string mTitleSort = string.Empty;
        private string mTitleTokenized = string.Empty;

        /// <summary>
        /// Backs Claims, which has no setter, so callers add to and remove from this one list
        /// instead of swapping it out.
        /// </summary>
        private readonly List<Claim> _claims = new List<Claim>();

        /// <summary>
        /// The collections used by Copy and Merge start empty, and the id fields start at
        /// Guid.Empty, so those methods can enumerate without null checks.
        /// </summary>
        public Content()
        {
            Channels = new List<IChannel>();
            Locations = new List<ILocation>();
            Parameters = new List<IParameter>();
            Thumbnail = new Thumbnail(this);
            Metadata = new AVAIL.Infrastructure.Interfaces.Metadata();
            SourceChannelId = Guid.Empty;
            SourceContentId = Guid.Empty;
            AccountId = Guid.Empty;
        }

        /// <summary>
        /// The lists are copied into new List instances, so adding or removing entries here leaves
        /// content's lists alone, but the channel, location and parameter objects themselves are
        /// shared. content and its Thumbnail must not be null.
        /// </summary>
        public Content(IContent content)
        {
            Channels = new List<IChannel>(content.Channels);
            Locations = new List<ILocation>(content.Locations);
            Parameters = new List<IParameter>(content.Parameters);
            Thumbnail = new Thumbnail(this, content.Thumbnail.LargePreview, content.Thumbnail.SmallPreview);
            Metadata = new AVAIL.Infrastructure.Interfaces.Metadata(content.Metadata);
            Avaid = content.Avaid;
            DateCreated = content.DateCreated;
            DateModified = content.DateModified;
            Id = content.Id;
            IsFlagged = content.IsFlagged;
            HasRelatedContent = content.HasRelatedContent;
            Title = content.Title;
            AccountId = content.AccountId;
            SourceChannelId = content.SourceChannelId;
            SourceContentId = content.SourceContentId;
            SHA256Hash = content.SHA256Hash;
            DisplayTitle = content.DisplayTitle;
        }

        [SyncIgnore]
        public virtual Guid Id { get; set; }

        public virtual string Avaid { get; set; }

        public virtual string SHA256Hash { get; set; }

        public virtual string Title { get; set; }

        public virtual string TitleSort
        {
            // Falls back to the lower-cased Title while no sort key is set, and caches it on first
            // read: Title "The Matrix" yields "the matrix". Once cached, later changes to Title do
            // not refresh it until the value is reset to blank or null.
            get
            {
                if (string.IsNullOrWhiteSpace(mTitleSort) && Title != null)
                    mTitleSort = Title.ToLowerInvariant();
                return mTitleSort;
            }
            set { mTitleSort = value; }
        }

        public virtual string DisplayTitle { get; set; }

        public virtual DateTime DateCreated { get; set; }

        public virtual DateTime DateModified { get; set; }

        [JsonConverter(typeof(ConcreteListTypeConverter<IChannel, Channel>))]
        [SyncObjectCollection("Channel", "Id")]
        public virtual IList<IChannel> Channels { get; set; }

        public ICollection<Claim> Claims => this._claims;

        [JsonConverter(typeof(ConcreteListTypeConverter<IParameter, Parameter>))]
        [SyncIgnore]
        public virtual IList<IParameter> Parameters { get; set; }

        public virtual string Name { get; set; }

        [JsonConverter(typeof(ConcreteListTypeConverter<IContent, Content>))]
        [SyncIgnore]
        public virtual IList<IContent> Children { get; set; }

        [JsonConverter(typeof(ConcreteListTypeConverter<ILocation, Location>))]
        [SyncIgnore]
        public virtual IList<ILocation> Locations { get; set; }

        [SyncIgnore]
        public virtual IThumbnail Thumbnail { get; set; }

        [SyncIgnore]
        public virtual IThumbnailProvider ThumbnailProvider { get; set; }

        [SyncIgnore]
        public virtual bool IsDynamicPath { get; set; }

        public virtual bool IsFlagged { get; set; }
        public virtual bool HasRelatedContent { get; set; }

        public virtual string IndexPath { get; set; }

        public virtual Guid SourceChannelId { get; set; }

        public virtual Guid SourceContentId { get; set; }

        public virtual Guid AccountId { get; set; }

        [SyncIgnore]
        public virtual AVAIL.Infrastructure.Interfaces.Metadata Metadata { get; set; }

        public IContent Copy()
        {
            Content c = new Content
            {
                Avaid = this.Avaid,
                DateCreated = this.DateCreated,
                DateModified = this.DateModified,
                Id = this.Id,
                IsFlagged = this.IsFlagged,
                HasRelatedContent = this.HasRelatedContent,
                Title = this.Title,
                AccountId = this.AccountId,
                SourceChannelId = this.SourceChannelId,
                SourceContentId = this.SourceContentId,
                SHA256Hash = this.SHA256Hash,
                DisplayTitle = this.DisplayTitle
            };
            // Each channel is duplicated through its own Copy rather than shared with this item.
            c.Channels = new List<IChannel>();
            foreach (var chan in this.Channels)
                c.Channels.Add(chan.Copy());
            c.Locations = new List<ILocation>();
            // Each location copy is given the new item c as its owner.
            foreach (var location in this.Locations)
                c.Locations.Add(location.Copy(c));
            c.Parameters = new List<IParameter>();
            foreach (var parameter in this.Parameters)
                c.Parameters.Add(parameter.Copy());
            c.Thumbnail = this.Thumbnail.Copy(this);
            c.Metadata = this.Metadata.Copy();
            return c;
        }

        /// <summary>
        /// Collections are merged in place, and this item's Thumbnail merges content's. Scalar
        /// fields are overwritten, except that Id, Avaid and SHA256Hash keep their current values
        /// and DateModified becomes the current UTC time.
        /// </summary>
        public virtual void Merge(IContent content)
        {
            this.MergeChannels(content.Channels);
            this.MergeParameters(content.Parameters);
            this.MergeLocations(content.Locations);
            this.MergeMetadata(content.Metadata);
            this.Thumbnail.Merge(content.Thumbnail);
            this.IsFlagged = content.IsFlagged;
            this.HasRelatedContent = content.HasRelatedContent;
            this.AccountId = content.AccountId;
            this.SourceChannelId = content.SourceChannelId;
            this.SourceContentId = content.SourceContentId;
            this.DateCreated = content.DateCreated;
            this.DateModified = DateTime.UtcNow;
            this.Title = content.Title;
            this.DisplayTitle = content.DisplayTitle;
        }

        public virtual bool ContainsChannel(Guid channelId)
        {
            // Matches by Id only; an empty Channels list gives false.
            return this.Channels.FirstOrDefault(x => x.Id == channelId) != null;
        }

        public virtual bool HasMetadata(string client, string key, string value)
        {
            // An empty Metadata gives false without calling ContainsValue.
            return Metadata.Any() && Metadata.ContainsValue(client, key, value);
        }
        
        /// <summary>
        /// Unlike Merge, clears each collection before refilling it, takes Id, Avaid and SHA256Hash
        /// from content, and builds a fresh Thumbnail for this item. A null content.Thumbnail gives
        /// null previews instead of throwing.
        /// </summary>
        public virtual void Replace(Content content)
        {
            this.ReplaceChannels(content.Channels);
            this.ReplaceLocations(content.Locations);
            this.ReplaceMetadata(content.Metadata);
            this.ReplaceParameters(content.Parameters);
            this.Id = content.Id;
            this.SHA256Hash = content.SHA256Hash;
            this.Avaid = content.Avaid;
            this.Title = content.Title;
            this.Thumbnail=new Thumbnail(this, content.Thumbnail?.LargePreview, content.Thumbnail?.SmallPreview);
            this.IsFlagged = content.IsFlagged;
            this.HasRelatedContent = content.HasRelatedContent;
            this.AccountId = content.AccountId;
            this.SourceChannelId = content.SourceChannelId;
            this.SourceContentId = content.SourceContentId;
            this.DateCreated = content.DateCreated;
            this.DateModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Matches by Id. An unseen channel is wrapped in a new Channel built from it, so the list
        /// holds Channel instances, while a known channel is updated through its Merge. When the
        /// input repeats an Id, the first occurrence is added and later ones are merged into that
        /// entry.
        /// </summary>
        public virtual void MergeChannels(IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels)
            {   
                var tChan = Channels.FirstOrDefault(x => x.Id == channel.Id);

                if (tChan == null)
                {
                    var chan = new Channel(channel);
                    Channels.Add(chan);
                }
                else
                {
                    tChan.Merge(channel);
                }
            }
        }

        /// <summary>
        /// Because the list is cleared first, the result holds the input channels with one entry
        /// for each distinct Id.
        /// </summary>
        public virtual void ReplaceChannels(IEnumerable<IChannel> channels)
        {
            Channels.Clear();
            MergeChannels(channels);
        }

        /// <summary>
        /// Deduplicates on Value only and leaves existing locations with a matching Value
        /// untouched. A new Location is created with this item as its Content, so the incoming
        /// location objects are not stored.
        /// </summary>
        public virtual void MergeLocations(IEnumerable<ILocation> locations)
        {
            foreach (var location in locations)
            {
                ILocation existLocation = Locations.FirstOrDefault(x => x.Value == location.Value);
                if (existLocation == null)
                {
                    var loc = new Location {Content = this, Value = location.Value};
                    Locations.Add(loc);
                }
            }
        }

        public virtual void ReplaceLocations(IEnumerable<ILocation> locations)
        {
            Locations.Clear();
            MergeLocations(locations);
        }

        public virtual void MergeParameters(IEnumerable<IParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                // A parameter counts as present when both Key and Value match ignoring case. With
                // ("Genre", "Drama") stored, ("genre", "DRAMA") adds nothing, while ("Genre",
                // "Comedy") is added as a new Parameter owned by this item that keeps the incoming
                // Namespace.
                var existParameter = Parameters.FirstOrDefault(x => x.Key.ToLowerInvariant().Equals(parameter.Key.ToLowerInvariant()) && x.Value.ToLowerInvariant().Equals(parameter.Value.ToLower()));
                if (existParameter == null)
                {
                    var param = new Parameter(parameter);
                    param.Content = this;
                    param.Namespace = parameter.Namespace;
                    Parameters.Add(param);
                }
            }
        }

        public virtual void ReplaceParameters(IEnumerable<IParameter> parameters)
        {
            Parameters.Clear();
            MergeParameters(parameters);
        }

        /// <summary>
        /// Works owner by owner: the incoming items for each owner are copied into this item's
        /// entry for that owner, or into a new OwnersMetadata when no entry exists.
        /// </summary>
        public virtual void MergeMetadata(AVAIL.Infrastructure.Interfaces.Metadata metadata)
        {
            foreach (var ownerMetadata in metadata)
            {
                var ownerId = ownerMetadata.Owner;
                var ownersMetadata = this.Metadata.FirstOrDefault(x => x.Owner == ownerId);
                if (ownersMetadata == null)
                    ownersMetadata = new AVAIL.Infrastructure.Interfaces.OwnersMetadata
                    {
                        Owner = ownerId
                    };
                // ToList takes a snapshot of the incoming items, so the loop is not disturbed when
                // the source and target collections are the same object.
                foreach (var metadataItem in ownerMetadata.Collection.ToList())
                {
                    var copyOfMetadataItem = new MetadataItem(metadataItem);
                    // Removing before adding replaces an existing item that is equal to the copy,
                    // as judged by MetadataItem equality and the collection, instead of storing it
                    // twice.
                    ownersMetadata.Collection.Remove(copyOfMetadataItem);
                    ownersMetadata.Collection.Add(copyOfMetadataItem);
                }
                // The owner entry is added to Metadata whether it was found above or has just been
                // created.
                Metadata.Add(ownersMetadata);
            }
        }

        public virtual void ReplaceMetadata(AVAIL.Infrastructure.Interfaces.Metadata metadata)
        {
            Metadata.Clear();
            MergeMetadata(metadata);
        }

        /// <summary>
        /// Makes location the only entry in Locations and also records it as IndexPath.
        /// </summary>
        public void SetLocation(string location)
        {
            IndexPath = location;
            Locations.Clear();
            Locations.Add(new Location
            {
                Value = location
            });
        }
    }
}
