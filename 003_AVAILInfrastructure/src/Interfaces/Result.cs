namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// Either a value (success) or the exception that stopped it (failure). Match runs exactly one
    /// of its two functions.
    /// </summary>
    public class Result<T>
    {
        public Result(T value)
        {
            Value = value;
            Error = null;
        }

        public Result(Exception error)
        {
            Value = default;
            Error = error;
        }

        public T Value { get; }

        public Exception Error { get; }

        public bool IsSuccess => Error == null;

        public TResult Match<TResult>(Func<T, TResult> success, Func<Exception, TResult> failure)
        {
            return IsSuccess ? success(Value) : failure(Error);
        }
    }
}
