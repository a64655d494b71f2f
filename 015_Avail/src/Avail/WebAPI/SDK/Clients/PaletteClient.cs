/*
 * Wraps the V2 palette endpoints. Each method builds a V2HttpRequest from a PalettePaths helper,
 * adds the request object as Payload where there is one, and sends it with the matching inherited
 * verb method. Palettes are addressed by string id. Their content and user lists are sub-resources
 * of that id, each with one path for the list and a separate path for removing a single member.
 */
using Avail.WebAPI.SDK.Clients.Internal;
using Avail.WebAPI.SDK.Paths;
using AVAIL.Infrastructure.Models;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class PaletteClient : AvailClient
    {
        /// <summary>
        /// Sets the V2 base address on its own HttpClient; the shared context keeps its address for
        /// the other clients holding it.
        /// </summary>
        public PaletteClient(RequestContext context) : base(new System.Net.Http.HttpClient { BaseAddress = Configuration.GetV2BaseAddress() }, context)
        {
        }

        #region Content
        /// <summary>
        /// Adding content POSTs to the same path that GetPaletteContent reads with GET.
        /// </summary>
        public async Task AddContentAsync(string id, PaletteAddContentRequest contentrequest, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPaletteContentPath(id),
                Payload = contentrequest
            };

            await this.PostAsync(request, ct);
        }

        /// <summary>
        /// Removal needs both ids to build its path and sends no body.
        /// </summary>
        public async Task RemoveContentAsync(string id, string contentId, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetRemoveContentPath(id, contentId)
            };

            await this.DeleteAsync(request, ct);
        }
        #endregion

        #region Palette
        /// <summary>
        /// Creation POSTs to the collection path that GetPalettesAsync reads, and returns the
        /// Palette the server sends back.
        /// </summary>
        public async Task<Palette> CreatePaletteAsync(PaletteCreationRequest creation, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPalettesPath(),
                Payload = creation
            };
            return await this.PostAsync<Palette>(request, ct);
        }

        /// <summary>
        /// The update PUTs to the single-palette path it shares with GetPaletteAsync and
        /// DeletePaletteAsync.
        /// </summary>
        public async Task<Palette> UpdatePaletteAsync(string id, PaletteUpdateRequest update, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPalettePath(id),
                Payload = update
            };

            return await this.PutAsync<Palette>(request, ct);
        }

        /// <summary>
        /// Returns the PaletteResponse wrapper rather than a bare list of palettes.
        /// </summary>
        public async Task<PaletteResponse> GetPalettesAsync(CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPalettesPath()
            };

            return await this.GetAsync<PaletteResponse>(request, ct);
        }

        public async Task<Palette> GetPaletteAsync(string id, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPalettePath(id)
            };

            return await this.GetAsync<Palette>(request, ct);
        }
        /// <summary>
        /// Uses the typed DeleteAsync&lt;Palette&gt;, but the result is awaited and dropped, so
        /// callers get no palette back.
        /// </summary>
        public async Task DeletePaletteAsync(string id, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPalettePath(id)
            };

            await this.DeleteAsync<Palette>(request, ct);
        }

        public async Task<PaletteContentResponse> GetPaletteContent(string id, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPaletteContentPath(id)
            };

            return await this.GetAsync<PaletteContentResponse>(request, ct);
        }

        /// <summary>
        /// As in DeletePaletteAsync, the Palette returned by the typed POST is not passed on to the
        /// caller.
        /// </summary>
        public async Task AddUserAsync(string id, PaletteAddUserRequest userRequest, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetPaletteUserPath(id),
                Payload = userRequest
            };

            await this.PostAsync<Palette>(request, ct);
        }

        /// <summary>
        /// The removal path is built from the palette id and the user id, and nothing is sent in
        /// the body.
        /// </summary>
        public async Task RemoveUserAsync(string id, string userId, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = PalettePaths.GetRemoveUserPath(id, userId)
            };

            await this.DeleteAsync(request, ct);
        }
        #endregion
    }
}
