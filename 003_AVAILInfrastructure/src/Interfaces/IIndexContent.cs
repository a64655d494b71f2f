namespace AVAIL.Infrastructure.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Content in the reduced shape the indexer uses; channel and tag changes are sent as separate
    /// add and remove lists instead of full sets.
    /// </summary>
    public interface IIndexContent
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>
        /// The date created.
        /// </value>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the date modified.
        /// </summary>
        /// <value>
        /// The date modified.
        /// </value>
        DateTime DateModified { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the display title.
        /// </summary>
        /// <value>
        /// The display title.
        /// </value>
        string DisplayTitle { get; set; }

        /// <summary>
        /// Gets or sets the channels to add.
        /// </summary>
        /// <value>
        /// The channels to add.
        /// </value>
        IList<IIndexChannel> ChannelsToAdd { get; set; }

        /// <summary>
        /// Gets or sets the channels to remove.
        /// </summary>
        /// <value>
        /// The channels to remove.
        /// </value>
        IList<IIndexChannel> ChannelsToRemove { get; set; }

        /// <summary>
        /// Gets or sets the locations.
        /// </summary>
        /// <value>
        /// The locations.
        /// </value>
        IList<IIndexLocation> Locations { get; set; }

        /// <summary>
        /// Gets or sets the tags to add.
        /// </summary>
        /// <value>
        /// The tags to add.
        /// </value>
        IList<IIndexTag> TagsToAdd { get; set; }

        /// <summary>
        /// Gets or sets the tags to remove.
        /// </summary>
        /// <value>
        /// The tags to remove.
        /// </value>
        IList<IIndexTag> TagsToRemove { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail.
        /// </summary>
        /// <value>
        /// The thumbnail.
        /// </value>
        IIndexThumbnail Thumbnail { get; set; }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        Metadata Metadata { get; set; }

        /// <summary>
        /// Gets or sets the account id.
        /// </summary>
        /// <value>
        /// The account id.
        /// </value>
        Guid AccountId { get; set; }

        /// <summary>
        /// File hash, as also held by IContent.
        /// </summary>
        string SHA256Hash { get; set; }
    }
}
