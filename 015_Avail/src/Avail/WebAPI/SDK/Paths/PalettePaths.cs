/*
 * Builds relative paths for palettes, their content and their users. Each method fills the
 * matching template with `string.Format`.
 */
namespace Avail.WebAPI.SDK.Paths
{
    /// <summary>
    /// Item paths nest under `Palettes/{id}`, with a sub-collection and an optional item id
    /// appended.
    /// </summary>
    public class PalettePaths
    {
        public const string PALETTES = "Palettes";
        public const string PALETTE_SINGLE = "Palettes/{0}";
        public const string PALETTE_CONTENT = "Palettes/{0}/content";
        /// <summary>
        /// The first placeholder is the palette id and the second is the content id.
        /// </summary>
        public const string PALETTE_CONTENT_APPEND_CONTENT_ID = "Palettes/{0}/content/{1}";
        public const string PALETTE_USER = "Palettes/{0}/users";
        public const string PALETTE_USER_APPEND_USER_ID = "Palettes/{0}/users/{1}";

        public static string GetPalettesPath()
        {
            return PALETTES;
        }
        public static string GetPalettePath(string id)
        {
            return string.Format(PALETTE_SINGLE, id);
        }
        public static string GetPaletteContentPath(string id)
        {
            return string.Format(PALETTE_CONTENT, id);
        }
        /// <summary>
        /// `id` "p" and `contentId` "c" give `Palettes/p/content/c`.
        /// </summary>
        public static string GetRemoveContentPath(string id, string contentId)
        {
            return string.Format(PALETTE_CONTENT_APPEND_CONTENT_ID, id, contentId);
        }
        /// <summary>
        /// Returns the users collection of one palette. Individual users go through
        /// `GetRemoveUserPath`.
        /// </summary>
        public static string GetPaletteUserPath(string id)
        {
            return string.Format(PALETTE_USER, id);
        }

        /// <summary>
        /// `id` "p" and `userId` "u" give `Palettes/p/users/u`.
        /// </summary>
        public static string GetRemoveUserPath(string id, string userId)
        {
            return string.Format(PALETTE_USER_APPEND_USER_ID, id, userId);
        }
    }
}
