using Hydrogen.Net.Core.Extensions;

namespace Avail.UI.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// An absolute http or https address (as the index service tells web content from files).
        /// </summary>
        public static bool IsWebUrl(this string item)
        {
            return item.IsValidUrl();
        }
    }
}
