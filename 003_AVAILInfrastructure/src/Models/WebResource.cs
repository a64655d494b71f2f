namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// A web resource listed in the application configuration.
    /// </summary>
    public class WebResource
    {
    }
}
