namespace AVAIL.Infrastructure.Interfaces
{
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Starts a WPF drag operation for a local file.
    /// </summary>
    public interface IDragHandler
    {
        /// <summary>
        /// Determines whether this instance can drag the specified file.
        /// </summary>
        /// <param name="fileInfo">The file info.</param>
        /// <returns>
        ///   <c>true</c> if this instance can drag the specified file info; otherwise, <c>false</c>.
        /// </returns>
        bool CanDrag(FileInfo fileInfo);

        /// <summary>
        /// Does the drag.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="fileInfo">The file info.</param>
        void DoDrag(DependencyObject sender, FileInfo fileInfo);
    }
}
