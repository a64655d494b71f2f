using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces;

public interface IAuthorizationService : IService
{
    /// <summary>
    /// Perform an authorization using the given authorization activity, and the arguments needed to perform the authorization
    /// </summary>
    /// <param name="activity"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    IAuthorizationResult Authorize(AuthorizeActivities activity, IAuthorizationArgs args);

    /// <summary>
    /// Async counterpart of Authorize. The token lets a caller abandon a check that is still
    /// running.
    /// </summary>
    Task<IAuthorizationResult> AuthorizeAsync(AuthorizeActivities activity, IAuthorizationArgs args, CancellationToken ct);
}
