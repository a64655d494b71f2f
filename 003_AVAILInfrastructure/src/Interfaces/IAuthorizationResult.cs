/*
 * Outcome of an authorization check: the result, message, error code and alert type.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAuthorizationResult
    {
        AlertTypes AlertType { get; set; }
        bool Result { get; }
        string Message { get; }
        string ErrorCode { get; }
    }
}
