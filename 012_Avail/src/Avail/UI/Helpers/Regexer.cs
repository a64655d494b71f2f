using System;
using System.Text.RegularExpressions;

namespace Avail.UI.Helpers
{
    public static class Regexer
    {
        /// <summary>
        /// Whether the text is a regular expression .NET can compile.
        /// </summary>
        public static bool IsValidRegex(string pattern)
        {
            if (pattern == null)
            {
                return false;
            }

            try
            {
                new Regex(pattern);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
