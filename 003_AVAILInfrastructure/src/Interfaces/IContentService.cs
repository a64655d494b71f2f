namespace AVAIL.Infrastructure.Interfaces
{
    using AVAIL.Infrastructure.Models;
    using AVAIL.Infrastructure.Models.Requests;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Operations on single content items: comments, parameters, flags, related content and
    /// categories.
    /// </summary>
    public interface IContentService
    {
        /// <summary>
        /// Asynchronously Gets the full content item.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<IContent> GetAsync(Guid id, CancellationToken ct = default);

        /// <summary>
        /// Updates a content item from a content update request.
        /// </summary>
        Task UpdateContentAsync(ContentUpdateRequest content, CancellationToken ct = default);

        /// <summary>
        /// Keeps what this machine knows of the content item: a location of it that is a file here
        /// is remembered as its local copy.
        /// </summary>
        Task UpdateAsync(IContent content, CancellationToken ct = default);

        /// <summary>
        /// Asynchronously Adds a comment to the content item.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="content"></param>
        /// <param name="comments"></param>
        /// <returns></returns>
        Task AddCommentAsync(IChannel channel, IContent content, IComment comments, CancellationToken ct = default);

        /// <summary>
        /// Asynchronously Removes the comment from the content item.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        Task RemoveCommentAsync(IContent content, IComment comment, CancellationToken ct = default);

        /// <summary>
        /// Adds parameters to the content.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="content">The content.</param>
        /// <param name="parameters">The parameters.</param>
        Task AddParametersAsync(IChannel channel, IList<IContent> content, IList<IParameter> parameters, CancellationToken ct = default);

        /// <summary>
        /// Removes parameters from content.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="content">The content.</param>
        /// <param name="parameters">The parameters.</param>
        Task RemoveParametersAsync(IChannel channel, IContent content, IList<IParameter> parameters, CancellationToken ct = default);

        /// <summary>
        /// Adds the flag to the content and adds comment to the flag.
        /// </summary>
        Task AddFlagAsync(IChannel channel, IContent content, IFlagConfiguration flagConfiguration, IComment comment = null, CancellationToken ct = default);

        /// <summary>
        /// Removes the flag from the content.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="content"></param>
        /// <param name="flagConfig"></param>
        Task RemoveFlagAsync(IChannel channel, IContent content, IFlagConfiguration flagConfig, CancellationToken ct = default);

        /// <summary>
        /// Gets the comments.
        /// </summary>
        /// <returns></returns>
        Task<List<IComment>> GetCommentsAsync(IContent content, CancellationToken ct = default);

        /// <summary>
        /// Removes the invalid content location asynchronously.
        /// </summary>
        /// <param name="avaid">The avaid.</param>
        /// <param name="badPath">The bad path.</param>
        /// <returns></returns>
        Task RemoveInvalidContentLocationAsync(string avaid, string badPath, CancellationToken ct = default);

        /// <summary>
        /// Updates the content hash.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="hash">The hash.</param>
        /// <returns></returns>
        Task UpdateContentHashAsync(string location, string hash, CancellationToken ct = default);

        /// <summary>
        /// Adds the content to published channel asynchronously.
        /// </summary>
        /// <param name="channelId">The channel identifier.</param>
        /// <param name="file">The file.</param>
        /// <param name="associatedFiles">The associated files.</param>
        /// <returns></returns>
        Task AddContentToPublishedChannelAsync(Guid channelId, IContent file, List<string> associatedFiles, CancellationToken ct = default);

        /// <summary>
        /// Gets the file root folder identifier asynchronously.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        Task<string> GetFileRootFolderIdAsync(string filePath, CancellationToken ct = default);

        /// <summary>
        /// Deletes the virtualized thumbnail.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        Task DeleteVirtualizedThumbnailAsync(IContent content, CancellationToken ct = default);

        /// <summary>
        /// Gets the content from a connector.
        /// </summary>
        /// <param name="connectorId">The connector identifier.</param>
        /// <param name="contentId">The content identifier.</param>
        /// <returns></returns>
        Task<IContent> GetContentFromConnectorAsync(Guid connectorId, string contentId, CancellationToken ct = default);

        /// <summary>
        /// Gets the specified relates content from a parent content id.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="relatedContentId"></param>
        /// <returns></returns>
        Task<IContent> GetAsync(Guid id, Guid relatedContentId, CancellationToken ct = default);

        /// <summary>
        /// Gets the related content.
        /// </summary>
        /// <param name="contentId">The content identifier.</param>
        Task<GetRelatedContentResponse> GetRelatedContentAsync(Guid contentId, CancellationToken ct = default);

        /// <summary>
        /// Gets the related content item.
        /// </summary>
        /// <param name="contentId">The content identifier.</param>
        /// <param name="targetContentId">The target content identifier.</param>
        Task<GetRelatedContentResponse> GetRelatedContentItemAsync(Guid contentId, Guid targetContentId, CancellationToken ct = default);

        /// <summary>
        /// Creates the related content.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="relatedContentRequest">The related content request.</param>
        Task<CreateRelatedContentResponse> CreateRelatedContentAsync(IContent content, CreateRelatedContentRequest relatedContentRequest, CancellationToken ct = default);

        /// <summary>
        /// Deletes the related content.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="targetContentId">The target content identifier.</param>
        Task DeleteRelatedContentAsync(IContent content, Guid targetContentId, CancellationToken ct = default);

        /// <summary>
        /// Gets the related content categories.
        /// </summary>
        Task<GetCategoriesResponse> GetRelatedContentCategoriesAsync(CancellationToken ct = default);

        /// <summary>
        /// Assigns the relating content categories.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="relatedContentCategoryRequest">The relatedContentCategoryRequest.</param>
        Task<CreateOrUpdateContentCategoryResponse> AssignRelatedContentCategoriesAsync(IContent content, IEnumerable<CreateOrUpdateContentCategoryRequest> relatedContentCategoryRequest, CancellationToken ct = default);

        /// <summary>
        /// Gets the related content categories.
        /// </summary>
        /// <param name="content">The content.</param>
        Task<GetContentCategoryResponse> GetRelatedContentCategoriesAsync(IContent content, CancellationToken ct = default);


        /// <summary>
        /// Multi-create relating content categories.
        /// </summary>
        /// <param name="categories"> The categories to create.</param>
        /// <returns>The API Result of the call.</returns>
        Task<CreateCategoriesResponse> CreateRelatedContentCategoryAsync(IEnumerable<Category> categories, CancellationToken ct = default);


        /// <summary>
        /// Multi-update relating content categories.
        /// </summary>
        /// <param name="categories">The categories to update.</param>
        /// <returns>The API Result of the call.</returns>
        Task<UpdateCategoriesResponse> UpdateRelatedContentCategoriesAsync(IEnumerable<UpdateCategoryRequest> categories, CancellationToken ct = default);

        /// <summary>
        /// Delete relating content categories.
        /// </summary>
        /// <param name="category"> The category to delete.</param>
        Task DeleteRelatedContentCategoryAsync(Category category, CancellationToken ct = default);
    }
}
