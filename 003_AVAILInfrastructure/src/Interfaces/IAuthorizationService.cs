/*
 * Decides whether an activity is allowed for the given arguments, either synchronously or
 * asynchronously with cancellation, and returns a result with a message and an error code.
 */
using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAuthorizationService : IService
    {
        IAuthorizationResult Authorize(AuthorizeActivities activity, IAuthorizationArgs args);
        Task<IAuthorizationResult> AuthorizeAsync(AuthorizeActivities activity, IAuthorizationArgs args, CancellationToken ct = default);
    }
}
