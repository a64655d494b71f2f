using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Maps the codes of AvailErrorCodes to messages. The message is the name the code carries in
    /// AvailErrorCodes, written out as words ("CannotDeleteChannel" gives "Cannot delete channel");
    /// a trailing "Exception" is left out. A code that is not in AvailErrorCodes maps to an empty
    /// string, so callers fall back to their own text.
    /// </summary>
    public class ErrorCodeMapService : IErrorCodeMapService
    {
        #region fields
        /// <summary>
        /// Built once from the constants of AvailErrorCodes; codes are matched ignoring case, as
        /// CallStatus does.
        /// </summary>
        private static readonly Dictionary<string, string> MESSAGES = typeof(AvailErrorCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.IsLiteral && f.FieldType == typeof(string))
            .ToDictionary(f => (string)f.GetRawConstantValue(), f => ToText(f.Name), StringComparer.OrdinalIgnoreCase);
        #endregion

        #region methods
        public string LookupMessage(string errorCode)
        {
            if (string.IsNullOrEmpty(errorCode))
            {
                return string.Empty;
            }

            return MESSAGES.TryGetValue(errorCode.Trim(), out var message) ? message : string.Empty;
        }

        /// <summary>
        /// Splits a constant name at its capitals: the first word keeps its capital, the others
        /// are lower-cased.
        /// </summary>
        private static string ToText(string name)
        {
            const string EXCEPTION = "Exception";
            if (name.EndsWith(EXCEPTION) && name.Length > EXCEPTION.Length)
            {
                name = name.Substring(0, name.Length - EXCEPTION.Length);
            }

            var text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (i > 0 && char.IsUpper(c))
                {
                    text.Append(' ');
                    text.Append(char.ToLowerInvariant(c));
                }
                else
                {
                    text.Append(c);
                }
            }

            return text.ToString();
        }
        #endregion
    }
}
