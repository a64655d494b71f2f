namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Connector details in lower camel case, which matches the field names of the JSON these are
    /// read from, so renaming a member changes what gets bound.
    /// </summary>
    public interface IConnectorService
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid id { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string title { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is authentication onClient side needed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is authentication onClient side needed; otherwise, <c>false</c>.
        /// </value>
        bool isAuthOnClientSideNeeded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can include minimized raw data.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can include minimized raw data; otherwise, <c>false</c>.
        /// </value>
        bool canIncludeMinimizedRawData { get; set; }

        /// <summary>
        /// Gets or sets the main URL.
        /// </summary>
        /// <value>
        /// The main URL.
        /// </value>
        string mainUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has folder hierarchy structure.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has folder hierarchy structure; otherwise, <c>false</c>.
        /// </value>
        bool hasFolderHierarchyStructure { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected to account.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected to account; otherwise, <c>false</c>.
        /// </value>
        bool isConnectedToAccount { get; set; }

        /// <summary>
        /// Gets or sets the large preview.
        /// </summary>
        /// <value>
        /// The large preview.
        /// </value>
        string largePreview { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail preview.
        /// </summary>
        /// <value>
        /// The thumbnail preview.
        /// </value>
        string thumbnailPreview { get; set; }
    }
}
