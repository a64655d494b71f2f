/*
 * Carries the local credentials an authorization check uses.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAuthorizationArgs
    {
        ILocalCredentials Credentials { get; set; }
    }
}
