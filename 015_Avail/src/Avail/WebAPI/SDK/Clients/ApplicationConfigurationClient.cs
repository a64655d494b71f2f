/*
 * Fetches the signed-in user's application configuration from the V2 API with one GET request,
 * whose path comes from the shared path helper.
 */
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Models;
using Avail.WebAPI.SDK.Clients.Internal;


namespace Avail.WebAPI.SDK.Clients
{   
    public class ApplicationConfigurationClient : AvailClient
    {
        /// <summary>
        /// The HttpClient is given the V2 base address here, so the relative versioned path built
        /// by the request resolves against it.
        /// </summary>
        public ApplicationConfigurationClient(RequestContext context)
            : base(new System.Net.Http.HttpClient { BaseAddress = Configuration.GetV2BaseAddress() }, context)
        {
        }

        /// <summary>
        ///     Gets the application configuration for the authenticated user
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<ApplicationConfiguration> GetApplicationConfigurationAsync(CancellationToken ct = default(CancellationToken))
        {
            // V2HttpRequest adds the v2.1 route in front of the path each time Uri is read.
            var request = new V2HttpRequest
            {
                Uri = ApplicationConfigurationPaths.ApplicationConfigurationPath()
            };
            return await GetAsync<ApplicationConfiguration>(request, ct);
        }
    }
}
