namespace Avail.WebAPI.SDK.Clients
{
    /// <summary>
    /// A web API client; resources returned by a client keep a reference to it.
    /// </summary>
    public interface IAvailClient
    {
    }
}
