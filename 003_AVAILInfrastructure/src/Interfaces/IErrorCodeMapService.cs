namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Maps an error code to a readable message.
    /// </summary>
    public interface IErrorCodeMapService
    {
        /// <summary>
        /// Lookups the message.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns></returns>
        string LookupMessage(string errorCode);
    }
}
