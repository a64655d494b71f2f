/*
 * Exception built only from a message plus the inner exception that caused it.
 */
using System;

namespace Hydrogen.Net.Core.Exceptions
{
    public class HashException : Exception
    {
        public HashException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
