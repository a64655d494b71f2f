/*
 * Splits multi-line text on CRLF into tag values, dropping empty entries and any entry that is
 * blank, starts with "<" or ends with ">".
 */
using System;
using System.Linq;

namespace RevitTagGenerator.Extensions
{
    public static class StringExtensions
    {
        public static string[] Split(
            this string source,
            string[] separator,
            StringSplitOptions options,
            Func<string, bool> pred)
        {
            var step1 = source.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            return step1.Where(x => pred(x)).ToArray();
        }

        public static string[] SplitValidTagValues(this string source)
        {
            var separator = new[] { "\r\n" } ;
            // Only "\r\n" separates entries, so a lone "\n" stays inside a value; for example
            // "a\r\n<b>\r\nc" yields ["a", "c"].
            return source.Split(separator, StringSplitOptions.RemoveEmptyEntries, IsValidParameterTagValue);
        }

        private static bool IsValidParameterTagValue(string tagValue)
        {
            return (!string.IsNullOrEmpty(tagValue) && !string.IsNullOrWhiteSpace(tagValue) && !tagValue.StartsWith("<") && !tagValue.EndsWith(">"));
        }
    }
}
