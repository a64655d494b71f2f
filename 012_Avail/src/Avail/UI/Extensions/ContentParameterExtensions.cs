using System.Collections.Generic;
using System.Linq;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;

namespace Avail.UI.Extensions
{
    public static class ContentParameterExtensions
    {
        /// <summary>
        /// Gives the content's tag with the key the value, adding the tag when it has none.
        /// </summary>
        public static void SetParameter(this IContent content, string key, string value)
        {
            if (content.Parameters == null)
            {
                content.Parameters = new List<IParameter>();
            }
            var parameter = content.Parameters.FirstOrDefault(p => p.Key == key);
            if (parameter != null)
            {
                parameter.Value = value;
            }
            else
            {
                content.Parameters.Add(new Parameter { Key = key, Value = value });
            }
        }
    }
}
