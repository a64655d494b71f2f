/*
 * Outcome of an authorization: pass or fail, message, error code and alert.
 */
namespace AVAIL.Infrastructure.Interfaces;

public interface IAuthorizationResult
{
    AlertTypes AlertType { set; get; }
    bool Result { get; }
    string Message { get; }
    string ErrorCode { get; }
}
