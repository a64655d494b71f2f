/*
 * Lists the layouts in which items can be shown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Json.NET writes these values as their names, not numbers.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ViewMode
    {
        Detailed,
        SmallIcon,
        LargeIcon,
        List,
        Collection
    }
}
