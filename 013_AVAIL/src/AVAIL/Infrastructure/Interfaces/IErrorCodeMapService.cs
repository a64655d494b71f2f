using System.Linq;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Turns error codes into user-facing text; implementations decide what an unknown code
    /// returns.
    /// </summary>
    public interface IErrorCodeMapService
    {
        /// <summary>
        /// Lookup a message that corresponds to the supplied error code
        /// </summary>
        /// <param name="errorCode">The error code to lookup</param>
        /// <returns>A string</returns>
        string LookupMessage(string errorCode);    
    }
}
