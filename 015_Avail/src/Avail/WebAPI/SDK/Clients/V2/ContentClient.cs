/*
 * Creates, updates and searches content, and manages related content, over the V2 API. Each method
 * builds one V2HttpRequest, or a V22HttpRequest for search, from a path helper plus an optional
 * payload or form file. It then passes the request to an inherited GET, POST, PATCH or DELETE
 * helper. Ids go in the path and data goes in the body. The HttpClient is bound to the V2 base
 * address, so the versioned relative paths resolve against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Requests;
using Avail.WebAPI.SDK.Clients.Internal;
using Avail.WebAPI.SDK.Extensions;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;

namespace Avail.WebAPI.SDK.Clients.V2
{    
    public class ContentClient : AvailClient
    {
        /// <summary>
        /// Each instance creates its own HttpClient, which carries the V2 base address.
        /// </summary>
        public ContentClient(RequestContext context)
            : base(new System.Net.Http.HttpClient {
                BaseAddress = Configuration.GetV2BaseAddress()
            }, context)
        {
        }

        /// <summary>
        ///     Asynchronously create content for the specified account
        /// </summary>
        /// <param name="requests"></param>
        /// <param name="remapTags"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<ElementStatus>> BulkCreateAsync(List<CreateOrUpdateContentRequest> requests,
                                                               bool remapTags=true,
                                                               CancellationToken ct = default(CancellationToken))
        {
            // remapTags is passed to the path helper instead of being placed in the payload, so it
            // travels with the address.
            var request = new V2HttpRequest()
            {
                Uri     = ContentPaths.BulkAddContentPath(remapTags),
                Payload = requests
            };
            return await PostAsync<List<ElementStatus>>(request, ct);
        }

        /// <summary>
        ///     Asynchronously update content for the specified account
        /// </summary>
        /// <param name="requests"></param>
        /// <param name="remapTags"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<ElementStatus>> BulkUpdateAsync(List<ContentUpdateRequest> requests,
                                                               bool remapTags = true,
                                                               CancellationToken ct = default(CancellationToken))
        {
            // This uses the same bulk path as BulkCreateAsync; only the verb differs, with PATCH
            // here and POST there, so both depend on one server route.
            var request = new V2HttpRequest()
            {
                Uri     = ContentPaths.BulkAddContentPath(remapTags),
                Payload = requests
            };
            return await PatchAsync<List<ElementStatus>>(request, ct);
        }

        /// <summary>
        /// Asynchronously update a single content
        /// </summary>
        /// <param name="contentRequest"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<ElementStatus>> UpdateContentAsync(ContentUpdateRequest contentRequest,
                                                                  CancellationToken ct = default(CancellationToken))
        {
            // The content id goes into the path and only ContentPatch is sent as the body, so no
            // other field of the request object is transmitted.
            var request = new V2HttpRequest()
            {
                Uri     = ContentPaths.UpdateContentPath(contentRequest.ContentId.ToString()),
                Payload = contentRequest.ContentPatch
                
            };
            return await PatchAsync<List<ElementStatus>>(request, ct);
        }

        /// <summary>
        ///     Asynchronously uploads the thumbnail for the content
        /// </summary>
        /// <param name="thumbnailRequest"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task UpdateThumbnailAsync(ThumbnailUploadRequest thumbnailRequest,
                                               CancellationToken ct = default(CancellationToken))
        {
            // Enum.GetName turns the size into its member name for the path, and the file path
            // goes in FormFile with no Payload. A size value outside the enum makes GetName return
            // null.
            var request = new V2HttpRequest()
            {
                Uri      = ContentPaths.UpdateThumbnailPath(
                           thumbnailRequest.ContentId.ToString(),
                           Enum.GetName(typeof(ThumbnailSize), thumbnailRequest.Size)),
                FormFile = thumbnailRequest.Path
            };
            // Only completion matters here; no response body is read.
            await PostAsync(request,ct);
        }

        #region Related Content
        public async Task<GetRelatedContentResponse> GetRelatedContentAsync(Guid contentId, CancellationToken ct = default(CancellationToken))
        {
            // Lists the related content for one item; the two-argument overload of the same path
            // helper, used below, narrows the request to a single target.
            var request = new V2HttpRequest()
            {
                Uri = ContentPaths.RelatedContentPath(contentId.ToString())
            };

            return await GetAsync<GetRelatedContentResponse>(request, ct);
        }

        /// <summary>
        /// Fetches the relation between one source item and one target item.
        /// </summary>
        public async Task<GetRelatedContentResponse> GetRelatedContentItemAsync(Guid contentId,
                                                                                Guid targetContentId,
                                                                                CancellationToken ct = default(CancellationToken))
        {
            var request = new V2HttpRequest
            {
                Uri = ContentPaths.RelatedContentPath(contentId.ToString(), targetContentId.ToString())
            };

            return await GetAsync<GetRelatedContentResponse>(request, ct);
        }

        public async Task<GetContentCategoryResponse> GetRelatedContentCategoriesAsync(Guid contentId, CancellationToken ct = default(CancellationToken))
        {
            // Categories are read from and assigned to the same path, with GET here and POST in
            // AssignRelatedContentCategoriesAsync.
            var request = new V2HttpRequest()
            {
                Uri = ContentPaths.RelatedContentCategoriesPath(contentId.ToString())
            };

            return await GetAsync<GetContentCategoryResponse>(request, ct);
        }
        public async Task<CreateOrUpdateContentCategoryResponse> AssignRelatedContentCategoriesAsync(
            Guid contentId,
            IEnumerable<CreateOrUpdateContentCategoryRequest> contentCategoryRequest,
            CancellationToken ct = default(CancellationToken))
        {
            // The whole sequence of category requests is sent as one body in a single POST.
            var request = new V2HttpRequest()
            {
                Uri     = ContentPaths.RelatedContentCategoriesPath(contentId.ToString()),
                Payload = contentCategoryRequest
            };

            return await PostAsync<CreateOrUpdateContentCategoryResponse>(request, ct);
        }

        public async Task<CreateRelatedContentResponse> CreateRelatedContentAsync(Guid contentId,
                                                                                  CreateRelatedContentRequest relatedContent,
                                                                                  CancellationToken ct = default(CancellationToken))
        {
            // Posts to the related-content path of the source item, and the details of the new
            // link go in the body.
            var request = new V2HttpRequest()
            {
                Uri = ContentPaths.RelatedContentPath(contentId.ToString()),
                Payload = relatedContent
            };

            return await PostAsync<CreateRelatedContentResponse>(request, ct);
        }

        public Task DeleteRelatedContentAsync(Guid contentId, 
                                  Guid targetContentId, 
                                  CancellationToken ct = default(CancellationToken))
        {
            // Deletion has its own path helper, which takes both ids.
            var request = new V2HttpRequest()
            {
                Uri = ContentPaths.DeleteRelatedContentPath(contentId.ToString(), targetContentId.ToString())
            };

            // The method is not async and returns the DeleteAsync task directly, so it adds no
            // extra await step.
            return DeleteAsync(request, ct);
        }
        #endregion

        public async Task<ContentSearchResultDTO> SearchAsync(SearchRequest searchRequest, CancellationToken ct = default(CancellationToken))
        {
            // Uses the same v2.2 search endpoint as ChannelClient.SearchAsync, but the result is
            // mapped to a DTO instead of interface wrappers.
            var request = new V22HttpRequest
            {
                Uri     = "content/_search",
                Payload = searchRequest
            };

            var response = await PostAsync<SearchResult>(request, ct);

            // Page and PageSize repeat the request's From and Size, ResultSize narrows Total to
            // int, and PagingState carries the response's ScrollId. Each channel aggregation is
            // copied field by field into a new Channel.
            return new ContentSearchResultDTO
            {
                Page        = searchRequest.From,
                PageSize    = searchRequest.Size,
                ResultSize  = (int)response.Total,
                Channels    = response.Aggregations.Channels.Select(x=> new Channel
                                {
                                    Id = x.Id,
                                    Name = x.Name,
                                    ContentCount = x.ContentCount
                                }).ToList(),
                PagingState = response.ScrollId,
                Results     = response.Results.Transform().ToList()
            };
        }
    }
}
