using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Requests;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Operations on single content items through the web API: the item itself, its comments,
    /// tags, flags, related content and related-content categories. Every call builds a fresh
    /// AvailClient from the current local credentials, so a new sign-in applies to the next call.
    /// </summary>
    public class ContentService : AServiceBase, IContentService
    {
        public ContentService(ILoginService loginService) : base(loginService) { }

        #region Content
        public Task<IContent> GetAsync(Guid id, CancellationToken ct = default)
        {
            return Clients().Content.GetAsync(id, ct);
        }

        public Task<IContent> GetAsync(Guid id, Guid relatedContentId, CancellationToken ct = default)
        {
            return Clients().Content.GetAsync(id, relatedContentId, ct);
        }

        public Task UpdateContentAsync(ContentUpdateRequest content, CancellationToken ct = default)
        {
            return Clients().Content.UpdateAsync(content, ct);
        }

        /// <summary>
        /// The first location of the content that is a file on this machine becomes its cached
        /// local copy; content with no such location is left as it was.
        /// </summary>
        public Task UpdateAsync(IContent content, CancellationToken ct = default)
        {
            var localFile = content.Locations?.Select(l => l.Value).FirstOrDefault(v => !string.IsNullOrEmpty(v) && File.Exists(v));
            if (localFile != null)
            {
                ContentCache.Put(content, localFile);
            }
            return Task.CompletedTask;
        }

        public Task RemoveInvalidContentLocationAsync(string avaid, string badPath, CancellationToken ct = default)
        {
            return Clients().Content.RemoveInvalidPathFromContentAsync(avaid, badPath, ct);
        }

        public Task UpdateContentHashAsync(string location, string hash, CancellationToken ct = default)
        {
            return Clients().Content.UpdateContentHashAsync(new UpdateHashDTO { Location = location, Hash = hash }, ct);
        }

        /// <summary>
        /// The associated files are the small preview, the large preview and, for a family with
        /// a type catalog, the catalog, in this order; missing ones may be left out or null.
        /// </summary>
        public Task AddContentToPublishedChannelAsync(Guid channelId, IContent file, List<string> associatedFiles, CancellationToken ct = default)
        {
            var content = file as Content ?? new Content(file);
            var smallPreview = associatedFiles?.ElementAtOrDefault(0);
            var largePreview = associatedFiles?.ElementAtOrDefault(1);
            var typeCatalog = associatedFiles?.ElementAtOrDefault(2);

            var cloudContent = string.IsNullOrEmpty(typeCatalog)
                ? new CloudContent(content, smallPreview, largePreview)
                : new RevitFamilyCloudContent(content, smallPreview, largePreview, typeCatalog);
            cloudContent.SrcContentId = file.Id;

            return Clients().Content.AddContentToPublishedChannelAsync(channelId, cloudContent, ct);
        }

        /// <summary>
        /// The web API keys root folders by the root of the path (drive or share).
        /// </summary>
        public Task<string> GetFileRootFolderIdAsync(string filePath, CancellationToken ct = default)
        {
            return Clients().Content.GetFileRootFolderIdAsync(Path.GetPathRoot(filePath), ct);
        }

        public Task DeleteVirtualizedThumbnailAsync(IContent content, CancellationToken ct = default)
        {
            return Clients().Content.DeleteVirtualizedThumbnailAsync(content.Id, ct);
        }

        public Task<IContent> GetContentFromConnectorAsync(Guid connectorId, string contentId, CancellationToken ct = default)
        {
            return Clients().Connectors.GetContentAsync(connectorId, contentId, ct);
        }
        #endregion

        #region Comments
        public Task AddCommentAsync(IChannel channel, IContent content, IComment comments, CancellationToken ct = default)
        {
            return Clients().Content.AddCommentAsync(channel, content, comments, ct);
        }

        public Task RemoveCommentAsync(IContent content, IComment comment, CancellationToken ct = default)
        {
            return Clients().Content.RemoveCommentAsync(content, comment, ct);
        }

        /// <summary>
        /// Each comment is linked back to the content it belongs to.
        /// </summary>
        public async Task<List<IComment>> GetCommentsAsync(IContent content, CancellationToken ct = default)
        {
            var comments = await Clients().Content.GetCommentsAsync(content, ct).ConfigureAwait(false) ?? new List<Comment>();
            foreach (var comment in comments)
            {
                comment.Content = content;
            }
            return comments.Cast<IComment>().ToList();
        }
        #endregion

        #region Parameters
        /// <summary>
        /// The tags are added to every content item given in one request.
        /// </summary>
        public Task AddParametersAsync(IChannel channel, IList<IContent> content, IList<IParameter> parameters, CancellationToken ct = default)
        {
            return Clients().Content.AddParametersAsync(content, parameters, ct);
        }

        public Task RemoveParametersAsync(IChannel channel, IContent content, IList<IParameter> parameters, CancellationToken ct = default)
        {
            return Clients().Content.DeleteParametersAsync(content, parameters, ct);
        }
        #endregion

        #region Flags
        /// <summary>
        /// A flag is the tag its configuration names, with the user's comment attached.
        /// </summary>
        public Task AddFlagAsync(IChannel channel, IContent content, IFlagConfiguration flagConfiguration, IComment comment = null, CancellationToken ct = default)
        {
            var flag = new FlagDTO
            {
                Parameter = new Parameter { Key = flagConfiguration.Key, Value = flagConfiguration.Value },
                UserComment = comment == null ? null : new Comment(comment) { Email = comment.Email }
            };
            return Clients().Content.AddFlagAsync(channel, content, flag, ct);
        }

        public Task RemoveFlagAsync(IChannel channel, IContent content, IFlagConfiguration flagConfig, CancellationToken ct = default)
        {
            var flag = new FlagDTO
            {
                Parameter = new Parameter { Key = flagConfig.Key, Value = flagConfig.Value }
            };
            return Clients().Content.RemoveFlagAsync(channel, content, flag, ct);
        }
        #endregion

        #region Related content
        public Task<GetRelatedContentResponse> GetRelatedContentAsync(Guid contentId, CancellationToken ct = default)
        {
            return Clients().Content.GetRelatedContentAsync(contentId, ct);
        }

        public Task<GetRelatedContentResponse> GetRelatedContentItemAsync(Guid contentId, Guid targetContentId, CancellationToken ct = default)
        {
            return Clients().Content.GetRelatedContentItemAsync(contentId, targetContentId, ct);
        }

        public Task<CreateRelatedContentResponse> CreateRelatedContentAsync(IContent content, CreateRelatedContentRequest relatedContentRequest, CancellationToken ct = default)
        {
            return Clients().Content.CreateRelatedContentAsync(content.Id, relatedContentRequest, ct);
        }

        public Task DeleteRelatedContentAsync(IContent content, Guid targetContentId, CancellationToken ct = default)
        {
            return Clients().Content.DeleteRelatedContentAsync(content.Id, targetContentId, ct);
        }
        #endregion

        #region Related content categories
        public Task<GetCategoriesResponse> GetRelatedContentCategoriesAsync(CancellationToken ct = default)
        {
            return Clients().RelatedContent.GetRelatedContentCategoriesAsync(ct);
        }

        public Task<CreateOrUpdateContentCategoryResponse> AssignRelatedContentCategoriesAsync(IContent content, IEnumerable<CreateOrUpdateContentCategoryRequest> relatedContentCategoryRequest, CancellationToken ct = default)
        {
            return Clients().Content.AssignRelatedContentCategoriesAsync(content.Id, relatedContentCategoryRequest, ct);
        }

        public Task<GetContentCategoryResponse> GetRelatedContentCategoriesAsync(IContent content, CancellationToken ct = default)
        {
            return Clients().Content.GetRelatedContentCategoriesAsync(content.Id, ct);
        }

        public Task<CreateCategoriesResponse> CreateRelatedContentCategoryAsync(IEnumerable<Category> categories, CancellationToken ct = default)
        {
            return Clients().RelatedContent.CreateRelatedContentCategoryAsync(categories, ct);
        }

        public Task<UpdateCategoriesResponse> UpdateRelatedContentCategoriesAsync(IEnumerable<UpdateCategoryRequest> categories, CancellationToken ct = default)
        {
            return Clients().RelatedContent.UpdateRelatedContentCategoriesAsync(categories, ct);
        }

        public Task DeleteRelatedContentCategoryAsync(Category category, CancellationToken ct = default)
        {
            return Clients().RelatedContent.DeleteRelatedContentCategoryAsync(category, ct);
        }
        #endregion
    }
}
