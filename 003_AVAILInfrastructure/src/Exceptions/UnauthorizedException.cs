using System;

namespace AVAIL.Infrastructure.Exceptions
{
    /// <summary>
    /// Raised when the web service answers 401 or 403; the message is the text the service sent.
    /// </summary>
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException(string message)
            : base(message)
        {
        }
    }
}
