/*
 * Status of a call: whether it succeeded, its error code and message, and whether it is fatal.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface ICallStatus
    {
        string ErrorCode { get; }
        bool Success { get; }
        string Message { get; }
        bool IsFatal { get; }
    }
}
