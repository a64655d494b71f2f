/*
 * Carries the local credentials used for an authorization check.
 */
namespace AVAIL.Infrastructure.Interfaces;

public interface IAuthorizationArgs
{
    ILocalCredentials Credentials { set; get; }
}
