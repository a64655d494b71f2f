/*
 * Outcome of a call: success, message, error code and whether it was fatal.
 */
namespace AVAIL.Infrastructure.Interfaces;

public interface ICallStatus 
{
    string ErrorCode { get; }
    bool Success { get; }
    string Message { get; }
    bool IsFatal { get; }
}
