/*
 * Gives callers one content API over two server versions. ContentClient forwards each call
 * unchanged to a V1 or V2 ContentClient, while ElementClient and CategoriesClient build
 * V2HttpRequest objects themselves and send them through the inherited verb methods. Every
 * ContentClient method is a one-line pass-through that returns the inner task without awaiting it,
 * so results and exceptions come straight from the inner client. The inner clients are built from
 * the same RequestContext this client received. ElementClient uses literal project paths with the
 * project id interpolated in, and CategoriesClient uses RelatedContentPaths for all of its calls.
 */
using Avail.WebAPI.SDK.Clients.Internal;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Requests;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    /// <summary>
    /// The HttpClient passed to the base here has no base address, and no method in this class
    /// sends a request through it. All work goes to the version-specific clients below.
    /// </summary>
    public class ContentClient : AvailClient
    {
        /// <summary>
        /// A new V1 client is constructed on every property read, so each forwarded call gets its
        /// own instance built from the shared _requestContext.
        /// </summary>
        public Avail.WebAPI.SDK.Clients.V1.ContentClient V1Content => new Avail.WebAPI.SDK.Clients.V1.ContentClient(_requestContext);

        /// <summary>
        /// Built the same way as V1Content on every read, for the version 2 endpoints.
        /// </summary>
        public Avail.WebAPI.SDK.Clients.V2.ContentClient V2Content => new Avail.WebAPI.SDK.Clients.V2.ContentClient(_requestContext);

        public ContentClient(RequestContext context) : base(new HttpClient(), context) { }

        #region Content Requests
        /// <summary>
        /// The single-id lookup goes to V1. The two-Guid overload further down is also served by
        /// V1.
        /// </summary>
        public Task<IContent> GetAsync(Guid id, CancellationToken ct = default)
        {
            return V1Content.GetAsync(id, ct);
        }

        /// <summary>
        /// AddCommentAsync, AddFlagAsync and RemoveFlagAsync take the channel as well as the
        /// content. RemoveCommentAsync takes only the content and the comment.
        /// </summary>
        public Task<IComment> AddCommentAsync(IChannel channel, IContent content, IComment comment, CancellationToken ct = default)
        {
            return V1Content.AddCommentAsync(channel, content, comment, ct);
        }

        public Task RemoveCommentAsync(IContent content, IComment comment, CancellationToken ct = default)
        {
            return V1Content.RemoveCommentAsync(content, comment, ct);
        }

        public Task<List<Hydrogen.Net.Core.Models.Comment>> GetCommentsAsync(IContent content, CancellationToken ct = default)
        {
            return V1Content.GetCommentsAsync(content, ct);
        }

        public Task AddParametersAsync(IList<IContent> content, IList<IParameter> parameters, CancellationToken ct = default)
        {
            return V1Content.AddParametersAsync(content, parameters, ct);
        }

        public Task DeleteParametersAsync(IContent content, IList<IParameter> parameters, CancellationToken ct = default)
        {
            return V1Content.DeleteParametersAsync(content, parameters, ct);
        }

        public Task AddFlagAsync(IChannel channel, IContent content, FlagDTO flag, CancellationToken ct = default)
        {
            return V1Content.AddFlagAsync(channel, content, flag, ct);
        }

        public Task RemoveFlagAsync(IChannel channel, IContent content, FlagDTO flag, CancellationToken ct = default)
        {
            return V1Content.RemoveFlagAsync(channel, content, flag, ct);
        }

        /// <summary>
        /// The identifiers here are strings (avaid, path) rather than Guids, and they are passed to
        /// V1 untouched.
        /// </summary>
        public Task RemoveInvalidPathFromContentAsync(string avaid, string path, CancellationToken ct = default)
        {
            return V1Content.RemoveInvalidPathFromContentAsync(avaid, path, ct);
        }

        public Task UpdateContentHashAsync(UpdateHashDTO hashDTO, CancellationToken ct = default)
        {
            return V1Content.UpdateContentHashAsync(hashDTO, ct);
        }

        public Task AddContentToPublishedChannelAsync(Guid channelId, CloudContent cloudContent, CancellationToken ct = default)
        {
            return V1Content.AddContentToPublishedChannelAsync(channelId, cloudContent, ct);
        }

        public Task<string> GetFileRootFolderIdAsync(string rootName, CancellationToken ct = default)
        {
            return V1Content.GetFileRootFolderIdAsync(rootName, ct);
        }

        public Task UpdateThumbnailsAsync(string contentId, Hydrogen.Net.Core.Models.Thumbnail thumbnail, CancellationToken ct = default)
        {
            return V1Content.UpdateThumbnailsAsync(contentId, thumbnail, ct);
        }

        public Task DeleteVirtualizedThumbnailAsync(Guid contentId, CancellationToken ct = default)
        {
            return V1Content.DeleteVirtualizedThumbnailAsync(contentId, ct);
        }

        public Task LogChangesAsync(ChangeLogItemDTO change, CancellationToken ct = default)
        {
            return V1Content.LogChangesAsync(change, ct);
        }

        public Task<IContent> ContentDownloadedAsync(IChannel channel, IContent content, string downloadLocation, CancellationToken ct = default)
        {
            return V1Content.ContentDownloadedAsync(channel, content, downloadLocation, ct);
        }

        public Task UpdateParametersAsync(IChannel channel, UpdateParameterDTO update, CancellationToken ct = default)
        {
            return V1Content.UpdateParametersAsync(channel, update, ct);
        }

        /// <summary>
        /// From here to SearchAsync the calls go to V2. remapTags defaults to true and is passed
        /// through as given.
        /// </summary>
        public Task<List<ElementStatus>> BulkCreateAsync(List<CreateOrUpdateContentRequest> requests, bool remapTags = true, CancellationToken ct = default)
        {
            return V2Content.BulkCreateAsync(requests, remapTags, ct);
        }

        public Task<List<ElementStatus>> BulkUpdateAsync(List<ContentUpdateRequest> requests, bool remapTags = true, CancellationToken ct = default)
        {
            return V2Content.BulkUpdateAsync(requests, remapTags, ct);
        }

        /// <summary>
        /// The public name UpdateAsync maps to the inner UpdateContentAsync. A single request still
        /// returns a list of ElementStatus, as the bulk calls do.
        /// </summary>
        public Task<List<ElementStatus>> UpdateAsync(ContentUpdateRequest request, CancellationToken ct = default)
        {
            return V2Content.UpdateContentAsync(request, ct);
        }

        public Task UpdateThumbnailAsync(ThumbnailUploadRequest request, CancellationToken ct = default)
        {
            return V2Content.UpdateThumbnailAsync(request, ct);
        }

        public Task<ContentSearchResultDTO> SearchAsync(AVAIL.Infrastructure.Models.SearchRequest searchRequest, CancellationToken ct = default)
        {
            return V2Content.SearchAsync(searchRequest, ct);
        }
        #endregion

        #region V1 Related Content Function
        /// <summary>
        /// This overload differs from GetAsync(Guid) only by the second Guid. With one argument,
        /// the V1 single-content lookup above is chosen instead.
        /// </summary>
        public Task<IContent> GetAsync(Guid contentId, Guid relatedContentId, CancellationToken ct = default)
        {
            return V1Content.GetAsync(contentId, relatedContentId, ct);
        }
        #endregion

        #region V2 Related Content Functions

        /// <summary>
        /// The V2 related-content calls all key on the source contentId. Those that touch one link
        /// also take the targetContentId.
        /// </summary>
        public Task<GetRelatedContentResponse> GetRelatedContentAsync(Guid contentId, CancellationToken ct = default)
        {
            return V2Content.GetRelatedContentAsync(contentId, ct);
        }

        public Task<GetRelatedContentResponse> GetRelatedContentItemAsync(Guid contentId, Guid targetContentId, CancellationToken ct = default)
        {
            return V2Content.GetRelatedContentItemAsync(contentId, targetContentId, ct);
        }

        public Task<GetContentCategoryResponse> GetRelatedContentCategoriesAsync(Guid contentId, CancellationToken ct = default)
        {
            return V2Content.GetRelatedContentCategoriesAsync(contentId, ct);
        }

        public Task<CreateOrUpdateContentCategoryResponse> AssignRelatedContentCategoriesAsync(Guid contentId, IEnumerable<CreateOrUpdateContentCategoryRequest> contentCategoryRequest, CancellationToken ct = default)
        {
            return V2Content.AssignRelatedContentCategoriesAsync(contentId, contentCategoryRequest, ct);
        }

        public Task<CreateRelatedContentResponse> CreateRelatedContentAsync(Guid contentId, CreateRelatedContentRequest relatedContent, CancellationToken ct = default)
        {
            return V2Content.CreateRelatedContentAsync(contentId, relatedContent, ct);
        }

        public Task DeleteRelatedContentAsync(Guid contentId, Guid targetContentId, CancellationToken ct = default)
        {
            return V2Content.DeleteRelatedContentAsync(contentId, targetContentId, ct);
        }
        #endregion
    }

    /// <summary>
    /// Talks to the V2 project endpoints directly instead of delegating, and builds each path from
    /// string literals rather than a paths helper.
    /// </summary>
    public class ElementClient : AvailClient
    {
        /// <summary>
        /// The V2 base address is set on the HttpClient only; the shared context keeps the address
        /// the V1 clients that hold it send to.
        /// </summary>
        public ElementClient(RequestContext context) : base(new HttpClient { BaseAddress = Configuration.GetV2BaseAddress() }, context)
        {
        }

        /// <summary>
        /// Both query values are copied from the request as they are. With ExternalId "A1" and
        /// Application "X", the dictionary holds externalId → A1 and application → X on the
        /// projects path.
        /// </summary>
        public Task<GetProjectsResponse> GetProjectsAsync(GetProjectsRequest request, CancellationToken ct = default)
        {
            var ep = new V2HttpRequest
            {
                Uri = "projects",
                QueryParameters = new Dictionary<string, string>
                {
                    { "externalId", request.ExternalId },
                    { "application", request.Application }
                }
            };
            return GetAsync<GetProjectsResponse>(ep, ct);
        }

        /// <summary>
        /// Uses the same "projects" path as GetProjectsAsync. The POST verb and the request body
        /// turn the lookup into a creation that returns a ProjectDto.
        /// </summary>
        public Task<ProjectDto> CreateProjectAsync(CreateProjectRequest request, CancellationToken ct = default)
        {
            var ep = new V2HttpRequest
            {
                Uri = "projects",
                Payload = request
            };
            return PostAsync<ProjectDto>(ep, ct);
        }

        /// <summary>
        /// Elements are added with POST to the _bulk sub-path; for projectId "p1" the Uri is
        /// "projects/p1/elements/_bulk".
        /// </summary>
        public Task<AddElementsResponse> AddElementsAsync(string projectId, AddElementsRequest request, CancellationToken ct = default)
        {
            var ep = new V2HttpRequest
            {
                Uri = $"projects/{projectId}/elements/_bulk",
                Payload = request
            };
            return PostAsync<AddElementsResponse>(ep, ct);
        }

        /// <summary>
        /// Unlike the bulk add, this PUTs to the elements collection itself and returns its own
        /// ReplaceElementsResponse.
        /// </summary>
        public Task<ReplaceElementsResponse> ReplaceElementsAsync(string projectId, ReplaceElementsRequest request, CancellationToken ct = default)
        {
            var ep = new V2HttpRequest
            {
                Uri = $"projects/{projectId}/elements",
                Payload = request
            };
            return PutAsync<ReplaceElementsResponse>(ep, ct);
        }

        /// <summary>
        /// Mirrors ReplaceElementsAsync for the instances collection of the same project.
        /// </summary>
        public Task<ReplaceInstancesResponse> ReplaceInstancesAsync(string projectId, ReplaceInstancesRequest request, CancellationToken ct = default)
        {
            var ep = new V2HttpRequest
            {
                Uri = $"projects/{projectId}/instances",
                Payload = request
            };
            return PutAsync<ReplaceInstancesResponse>(ep, ct);
        }
    }

    /// <summary>
    /// Read, create and update of categories share one collection path and differ only by HTTP
    /// verb.
    /// </summary>
    public class CategoriesClient : AvailClient
    {
        /// <summary>
        /// Same V2 base-address setup as ElementClient.
        /// </summary>
        public CategoriesClient(RequestContext context) : base(new HttpClient { BaseAddress = Configuration.GetV2BaseAddress() }, context)
        {
        }

        /// <summary>
        /// No filter is sent; the request is only the bare categories path.
        /// </summary>
        public async Task<AVAIL.Infrastructure.Models.GetCategoriesResponse> GetRelatedContentCategoriesAsync(CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = RelatedContentPaths.RelatedContentCategoriesPath()
            };
            return await GetAsync<AVAIL.Infrastructure.Models.GetCategoriesResponse>(request, ct);
        }

        /// <summary>
        /// The whole sequence goes out as one POST body, so several categories are created in a
        /// single call.
        /// </summary>
        public async Task<AVAIL.Infrastructure.Models.CreateCategoriesResponse> CreateRelatedContentCategoryAsync(IEnumerable<AVAIL.Infrastructure.Models.Category> categories, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = RelatedContentPaths.RelatedContentCategoriesPath(),
                Payload = categories
            };
            return await PostAsync<AVAIL.Infrastructure.Models.CreateCategoriesResponse>(request, ct);
        }

        /// <summary>
        /// Updates also travel as one PUT body holding every UpdateCategoryRequest given.
        /// </summary>
        public async Task<AVAIL.Infrastructure.Models.UpdateCategoriesResponse> UpdateRelatedContentCategoriesAsync(IEnumerable<AVAIL.Infrastructure.Models.UpdateCategoryRequest> categories, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = RelatedContentPaths.RelatedContentCategoriesPath(),
                Payload = categories
            };
            return await PutAsync<AVAIL.Infrastructure.Models.UpdateCategoriesResponse>(request, ct);
        }

        /// <summary>
        /// Only category.Id is read, to build the per-category path, so category must not be null.
        /// The DELETE has no body.
        /// </summary>
        public async Task DeleteRelatedContentCategoryAsync(AVAIL.Infrastructure.Models.Category category, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = RelatedContentPaths.RelatedContentCategoriesPath(category.Id)
            };
            await DeleteAsync(request, ct);
        }
    }
}
