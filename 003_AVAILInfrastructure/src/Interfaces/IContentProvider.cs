namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Provides content (used primarily by SearchProvider).
    /// </summary>
    public interface IContentProvider
    {
        /// <summary>
        /// Inserts the content.
        /// </summary>
        /// <param name="availUserId">The avail user id.</param>
        /// <param name="content">The content.</param>
        void InsertContent(Guid availUserId, IContent content);

        /// <summary>
        /// Deletes the content.
        /// </summary>
        /// <param name="availUserId">The avail user id.</param>
        /// <param name="content">The content.</param>
        void DeleteContent(Guid availUserId, IContent content);

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <param name="availUserId">The avail user id.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="content">The content.</param>
        /// <param name="strategy">The content provider strategy used to perform the basic search</param>
        /// <returns></returns>
        IContent GetContent(Guid availUserId, IChannel channel, IContent content, ContentStrategy strategy = ContentStrategy.Path);
    }
}
