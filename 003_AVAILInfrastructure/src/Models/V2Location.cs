using AVAIL.Infrastructure.Models.Requests;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// Location value paired with its LocationType.
    /// </summary>
    public class V2Location
    {
        public string Value { get; set; }
        public LocationType LocationType { get; set; }
    }
}
