namespace AVAIL.Infrastructure.Interfaces
{
    using AVAIL.Infrastructure.Models;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Palettes of the signed-in user: the palettes themselves, the content they hold and the
    /// users they are shared with.
    /// </summary>
    public interface IPaletteService
    {
        /// <summary>
        /// Gets the palettes the user owns or shares.
        /// </summary>
        Task<List<Palette>> GetPalettesAsync(CancellationToken ct = default);

        /// <summary>
        /// Gets one palette with its users and lenses.
        /// </summary>
        Task<Palette> GetPaletteAsync(string paletteId, CancellationToken ct = default);

        /// <summary>
        /// Creates a palette and returns it as stored.
        /// </summary>
        Task<Palette> CreatePaletteAsync(string name, string description, CancellationToken ct = default);

        /// <summary>
        /// Renames a palette or changes its description and returns it as stored.
        /// </summary>
        Task<Palette> UpdatePaletteAsync(Palette palette, CancellationToken ct = default);

        /// <summary>
        /// Deletes a palette.
        /// </summary>
        Task DeletePaletteAsync(Palette palette, CancellationToken ct = default);

        /// <summary>
        /// Gets the content held by a palette.
        /// </summary>
        Task<List<PaletteContent>> GetPaletteContentAsync(Palette palette, CancellationToken ct = default);

        /// <summary>
        /// Adds content items to a palette.
        /// </summary>
        Task AddContentAsync(Palette palette, IEnumerable<IContent> content, CancellationToken ct = default);

        /// <summary>
        /// Removes a content item from a palette.
        /// </summary>
        Task RemoveContentAsync(Palette palette, string contentId, CancellationToken ct = default);

        /// <summary>
        /// Shares a palette with a user.
        /// </summary>
        Task AddUserAsync(Palette palette, PaletteUser user, CancellationToken ct = default);

        /// <summary>
        /// Stops sharing a palette with a user.
        /// </summary>
        Task RemoveUserAsync(Palette palette, PaletteUser user, CancellationToken ct = default);
    }
}
