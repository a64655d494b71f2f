namespace Avail.WebAPI.SDK
{
    /// <summary>
    /// Contains the paths for recent search requests.
    /// </summary>
    public class RecentSearchesPaths
    {
        /// <summary>
        /// The template order is size, prefix, channelId, which differs from the method's parameter
        /// order.
        /// </summary>
        public const string GET_RECENT_SEARCHES = "searches/?size={0}&prefix={1}&channelId={2}";

        /// <summary>
        /// Generates the Url HTTP Get for getting recent Searches.
        /// </summary>
        /// <param name="size">default number of prefixes to fetch is 10 if 0 is passed</param>
        /// <param name="channelId">channel Id</param>
        /// <param name="prefix">search initial term</param>
        /// <returns>Returns the HTTP GET path for getting recent Searches.</returns>
        public static string GetRecentSearchesPath(int size, string channelId, string prefix)
        {
            // The prefix is inserted without encoding, and a size of 0 is sent as "size=0".
            return string.Format(GET_RECENT_SEARCHES, size, prefix, channelId);
        }
    }
}
