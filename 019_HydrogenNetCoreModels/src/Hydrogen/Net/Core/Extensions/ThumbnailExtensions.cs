/*
 * Percent-escapes %, # and + in a string; % is handled first so the escapes added later stay
 * intact.
 */
using System;

namespace Hydrogen.Net.Core.Extensions
{
    public static class ThumbnailExtensions
    {
        public static string AWSUrlEncode(this string thumbnail)
        {
            return thumbnail.Replace("%", "%25").Replace("#", "%23").Replace("+", "%2b");
        }
    }
}
