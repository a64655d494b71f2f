namespace AVAIL.Infrastructure.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Describes one indexing run: which sources to scan, which filters to apply and which channel
    /// receives the results.
    /// </summary>
    public interface IIndexJob
    {
        /// <summary>
        /// Gets the Id for this job.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        Guid ID { get; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>
        /// The date created.
        /// </value>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the content threshold.
        /// The number of items before a file is created
        /// </summary>
        /// <value>
        /// The content threshold.
        /// </value>
        int ContentThreshold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can import folder tags.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can import folder tags; otherwise, <c>false</c>.
        /// </value>
        bool CanImportFolderTags { get; set; }

        /// <summary>
        /// Gets or sets the source to scan.
        /// </summary>
        /// <value>
        /// The source to scan.
        /// </value>
        IList<string> SourceToScan { get; set; }

        /// <summary>
        /// Gets or sets the extension exclusions.
        /// </summary>
        /// <value>
        /// The extension exclusions.
        /// </value>
        IList<string> ExtensionExclusions { get; set; }

        /// <summary>
        /// Gets or sets the file channel.
        /// </summary>
        IIndexChannel DestinationChannel { get; set; }

        /// <summary>
        /// Gets the global tags.
        /// </summary>
        /// <value>
        /// The global tags.
        /// </value>
        Dictionary<string, List<string>> GlobalTags { get; }

        /// <summary>
        /// Gets or sets the dynamic paths.
        /// </summary>
        /// <value>
        /// The dynamic paths.
        /// </value>
        IList<IDynamicPath> DynamicPaths { get; set; }

        /// <summary>
        /// Gets or sets the inclusion filter groups.
        /// </summary>
        /// <value>
        /// The filter groups.
        /// </value>
        IList<IContentFilterGroup> InclusionFilterGroups { get; set; }

        /// <summary>
        /// Gets or sets the exclusion filter groups.
        /// </summary>
        /// <value>
        /// The filter groups.
        /// </value>
        IList<IContentFilterGroup> ExclusionFilterGroups { get; set; }

        /// <summary>
        /// Gets or sets the content avaid.
        /// </summary>
        /// <value>
        /// The file avaid.
        /// </value>
        string ContentAvaid { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        IList<IIndexContent> Content { get; set; }

        /// <summary>
        /// Gets the sequence identifier.
        /// </summary>
        /// <value>
        /// The sequence identifier.
        /// </value>
        Guid SequenceId { get; set; }

        /// <summary>
        /// Location where new thumbnails are being generated
        /// </summary>
        string TempPath { get; }
    }
}
