/*
 * String helpers for XML entity escaping and unescaping, plus a substring test that takes a
 * StringComparison.
 */
using System;

namespace Avail.Sync.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null or empty input comes back unchanged; otherwise SecurityElement.Escape replaces the
        /// five XML special characters with entities.
        /// </summary>
        public static string EscapeXML(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            return System.Security.SecurityElement.Escape(s);
        }

        public static string UnescapeXML(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            // &amp; is replaced last so "&amp;lt;" becomes "&lt;" rather than "<"; moving it
            // earlier would unescape twice.
            return s.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
        }

        /// <summary>
        /// An empty toCheck is found at index 0, so the result is true. A null source throws,
        /// because IndexOf is still called on it.
        /// </summary>
        public static bool Contains(this String source, String toCheck, StringComparison comp)
        {
            return source.IndexOf(toCheck, comp) >= 0;
        }
    }
}
