using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.WebAPI.SDK.Clients;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Palettes, their content and their users through the palette client of the web API.
    /// </summary>
    public class PaletteService : AServiceBase, IPaletteService
    {
        public PaletteService(ILoginService loginService) : base(loginService) { }

        private PaletteClient Palettes()
        {
            return Clients().Palette;
        }

        #region Palette
        /// <summary>
        /// No palettes gives an empty list.
        /// </summary>
        public async Task<List<Palette>> GetPalettesAsync(CancellationToken ct = default)
        {
            var response = await Palettes().GetPalettesAsync(ct).ConfigureAwait(false);
            return response?.Value ?? new List<Palette>();
        }

        public Task<Palette> GetPaletteAsync(string paletteId, CancellationToken ct = default)
        {
            return Palettes().GetPaletteAsync(paletteId, ct);
        }

        public Task<Palette> CreatePaletteAsync(string name, string description, CancellationToken ct = default)
        {
            return Palettes().CreatePaletteAsync(new PaletteCreationRequest { Name = name, Description = description }, ct);
        }

        public Task<Palette> UpdatePaletteAsync(Palette palette, CancellationToken ct = default)
        {
            return Palettes().UpdatePaletteAsync(palette.Id, new PaletteUpdateRequest { Name = palette.Name, Description = palette.Description }, ct);
        }

        public Task DeletePaletteAsync(Palette palette, CancellationToken ct = default)
        {
            return Palettes().DeletePaletteAsync(palette.Id, ct);
        }
        #endregion

        #region Content
        /// <summary>
        /// A palette without content gives an empty list.
        /// </summary>
        public async Task<List<PaletteContent>> GetPaletteContentAsync(Palette palette, CancellationToken ct = default)
        {
            var response = await Palettes().GetPaletteContent(palette.Id, ct).ConfigureAwait(false);
            return response?.Value ?? new List<PaletteContent>();
        }

        /// <summary>
        /// One request per content item, in the order given.
        /// </summary>
        public async Task AddContentAsync(Palette palette, IEnumerable<IContent> content, CancellationToken ct = default)
        {
            var client = Palettes();
            foreach (var item in content)
            {
                await client.AddContentAsync(palette.Id, new PaletteAddContentRequest { Id = item.Id.ToString() }, ct).ConfigureAwait(false);
            }
        }

        public Task RemoveContentAsync(Palette palette, string contentId, CancellationToken ct = default)
        {
            return Palettes().RemoveContentAsync(palette.Id, contentId, ct);
        }
        #endregion

        #region Users
        public Task AddUserAsync(Palette palette, PaletteUser user, CancellationToken ct = default)
        {
            return Palettes().AddUserAsync(palette.Id, new PaletteAddUserRequest { Id = user.Id }, ct);
        }

        public Task RemoveUserAsync(Palette palette, PaletteUser user, CancellationToken ct = default)
        {
            return Palettes().RemoveUserAsync(palette.Id, user.Id, ct);
        }
        #endregion
    }
}
