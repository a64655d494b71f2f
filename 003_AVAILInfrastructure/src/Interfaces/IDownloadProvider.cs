namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Progress state of one download, suited to a bound progress bar: CurrentProgress sits between
    /// Minimum and Maximum unless IsIndeterminate is set.
    /// </summary>
    public interface IDownloadProvider
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; }

        /// <summary>
        /// Gets or sets the avaid.
        /// </summary>
        /// <value>
        /// The avaid.
        /// </value>
        string Avaid { get; set; }

        /// <summary>
        /// Gets the current progress.
        /// </summary>
        /// <value>
        /// The current progress.
        /// </value>
        int CurrentProgress { get; set; }

        /// <summary>
        /// Gets or sets the download location
        /// </summary>
        /// <value>
        /// The download location.
        /// </value>
        string DownloadLocation { get; set; }

        /// <summary>
        /// True while the transfer is running; once it finishes, IsDownloadComplete takes over.
        /// </summary>
        bool IsDownloading { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is download complete.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is download complete; otherwise, <c>false</c>.
        /// </value>
        bool IsDownloadComplete { get; set; }

        /// <summary>
        /// Gets the minimum.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        int Minimum { get; set; }

        /// <summary>
        /// Gets the maximum.
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        int Maximum { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is indeterminate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is indeterminate; otherwise, <c>false</c>.
        /// </value>
        bool IsIndeterminate { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        long Size { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; }
    }
}
