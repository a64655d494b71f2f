/*
 * Runs a content search through the v2.2 search endpoint and turns the raw SearchResult into an
 * AdvancedContentSearchResult, which pairs the page of content with the tag aggregations.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Requests;
using Avail.WebAPI.SDK.Clients.Internal;
using Avail.WebAPI.SDK.Extensions;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;
using HttpRequest = Avail.WebAPI.SDK.Clients.Internal.HttpRequest;

namespace Avail.WebAPI.SDK.Clients.V2
{
    public class ChannelClient : AvailClient
    {
        public ChannelClient(RequestContext context)
            : base(new System.Net.Http.HttpClient { BaseAddress = Configuration.GetV2BaseAddress() },context)
        {
        }

        /// <summary>
        /// Searches a channel by its Alias for content applying the SearchRequest to the content
        /// </summary>
        /// <param name="searchRequest">SearchRequest containing information about what content to retrieve</param>
        /// <param name="ct"></param>
        /// <returns>IAdvancedContentSearchResult</returns>
        /// <exception cref="System.Net.Http.HttpRequestException">Failure</exception>
        public async Task<IAdvancedContentSearchResult> SearchAsync(SearchRequest searchRequest, CancellationToken ct = default(CancellationToken))
        {
            // V22HttpRequest supplies the v2.2 route, so the final path is v2.2/content/_search,
            // and the search request is sent as the body.
            var request = new V22HttpRequest
            {
                Uri     = "content/_search",
                Payload = searchRequest
            };

            var response = await PostAsync<SearchResult>(request, ct);

            // Paging values are copied from the request, not from the response, and Total is
            // narrowed to int. Each converted result must implement IContent and each tag
            // IParameter, because Cast throws otherwise.
            return new AdvancedContentSearchResult(
                new ContentSearchResult(searchRequest.From, searchRequest.Size, (int)response.Total, response.Results.Transform().Cast<IContent>().ToList()),
                response.Aggregations.Tags.Transform().Cast<IParameter>().ToList());
        }
    }
}
