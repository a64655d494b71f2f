using System;
using System.Text;

namespace Hydrogen.Net.Core.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Base64url (RFC 4648) of the UTF-8 bytes, without padding, so the text can stand in a
        /// URL path segment.
        /// </summary>
        public static string Base64UrlEncode(this string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value))
                .TrimEnd('=')
                .Replace('+', '-')
                .Replace('/', '_');
        }

        /// <summary>
        /// True for an absolute http or https URL; file paths, UNC paths and null are not URLs.
        /// </summary>
        public static bool IsValidUrl(this string value)
        {
            return Uri.TryCreate(value, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
