namespace AVAIL.Infrastructure.Models.Requests
{
    /// <summary>
    /// Tells what a V2Location's Value holds.
    /// </summary>
    public enum LocationType
    {
    }
}
