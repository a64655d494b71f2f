namespace Avail.WebAPI.SDK
{
    /// <summary>
    /// Contains the paths for Link requests.
    /// </summary>
    public class LinkPaths
    {
        /// <summary>
        /// Relative paths for creating links and fetching a single link.
        /// </summary>
        public const string LINKS = "links";
        public const string LINKS_SINGLE = "links/{0}";

        /// <summary>
        /// Generates the url HTTP post path for a create link request.
        /// </summary>
        /// <returns>Returns his HTTP post path for a create link request.</returns>
        public static string CreateLinkPath()
        {
            return LINKS;
        }

        /// <summary>
        /// Generates the url HTTP get path for a get link request.
        /// </summary>
        /// <param name="id">Identifier of the link.</param>
        /// <returns>Returns his HTTP get path for a get link request.</returns>
        public static string GetLinkPath(string id)
        {
            // The id is inserted without encoding.
            return string.Format(LINKS_SINGLE, id);
        }
    }
}
