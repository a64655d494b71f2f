/*
 * Flattens an IIndexContent into a request model that has its own lists of locations, channel and
 * tag changes, and metadata. The parameterless constructor makes every list non-null and empty.
 * The content constructor chains to it and copies items into these new lists, so adding to or
 * removing from them leaves the source's collections unchanged. ContentUpdateRequest later reads
 * this model to build patch operations.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;

namespace AVAIL.Infrastructure.Models.Requests
{
    public class CreateOrUpdateContentRequest
    {
        public Guid Id { get; set; }
        public int RequestId { get; set; }
        public string Title { get; set; }
        public string DisplayTitle { get; set; }
        public bool IsFlagged { get; set; }
        public IList<IIndexLocation> Locations { get; set; } 
        /// <summary>
        /// Returns the very same list instance as ChannelsToAdd, so changes made through either
        /// name show in both.
        /// </summary>
        public IList<IIndexChannel> Channels => ChannelsToAdd;
        public IList<IIndexChannel> ChannelsToAdd { get; set; }
        public IList<IIndexChannel> ChannelsToRemove { get; set; }
        /// <summary>
        /// Alias of TagsToAdd in the same way: both names share one list.
        /// </summary>
        public IList<IIndexTag> Parameters => TagsToAdd;
        public IList<IIndexTag> TagsToAdd { get; set; }
        public IList<IIndexTag> TagsToRemove { get; set; }
        public List<MetadataItem> Metadata { get; set; }
        public string Avaid { get; set; }
        public string LargePreview => "";
        public string SmallPreview => "";

        public CreateOrUpdateContentRequest()
        {
            this.ChannelsToAdd = new List<IIndexChannel>();
            this.ChannelsToRemove = new List<IIndexChannel>();
            this.TagsToAdd = new List<IIndexTag>();
            this.TagsToRemove = new List<IIndexTag>();
            this.Metadata = new List<MetadataItem>();
            this.Locations = new List<IIndexLocation>();
        }

        public CreateOrUpdateContentRequest(IIndexContent content, int requestId)
            : this()
        {
            RequestId = requestId; 
            // An empty Guid is replaced with a freshly generated one; a non-empty id is kept as
            // is.
            Id = content.Id == Guid.Empty ? Guid.NewGuid() : content.Id;
            Title = content.Title;
            DisplayTitle = content.DisplayTitle;
            // Avaid takes the content's SHA256Hash value.
            Avaid = content.SHA256Hash;
            
            // These copy loops throw if a source collection is null; only Metadata is checked
            // before use.
            foreach (var location in content.Locations)
            {
                Locations.Add(location);
            }
            
            foreach (var indexChannel in content.ChannelsToAdd)
            {
                ChannelsToAdd.Add(indexChannel);
            }

            foreach (var indexChannel in content.ChannelsToRemove)
            {
                ChannelsToRemove.Add(indexChannel);
            }

            foreach (var indexParameter in content.TagsToAdd)
            {
                TagsToAdd.Add(indexParameter);
            }

            foreach (var indexParameter in content.TagsToRemove)
            {
                TagsToRemove.Add(indexParameter);
            }

            // The source groups metadata by owner, and the nested loop flattens every owner's
            // Collection into one list. For example, two owners with 3 and 2 items give 5 entries,
            // in source order.
            if (content.Metadata != null)
            {
                foreach (var ownersMetadata in content.Metadata)
                {
                    foreach (var metadataItem in ownersMetadata.Collection)
                    {
                        Metadata.Add(metadataItem);
                    }
                }
            }
        }
    }
}
