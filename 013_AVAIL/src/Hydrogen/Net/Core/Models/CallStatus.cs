/*
 * Holds the outcome of a call: a success flag, an error code and a message. The flag is derived
 * from the code rather than set directly, and stays true only when the code equals
 * AvailErrorCodes.NoError, ignoring case.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
    public class CallStatus : ICallStatus
    {
        private string mErrorCode;
        private bool mSuccess;

        public CallStatus()
            : this(AvailErrorCodes.NoError, "") { }
        public CallStatus(string errorCode)
            : this(errorCode, "") { }
        /// <summary>
        /// Order matters here. Setting Success to true writes the default success text, and the
        /// ErrorCode setter may then turn Success false. The final Message assignment replaces that
        /// text, so CallStatus() ends with Success true and Message "".
        /// </summary>
        public CallStatus(string errorCode, string message)
        {
            this.Success = true;
            this.ErrorCode = errorCode;
            this.Message = message;
        }

        public bool Success
        {
            get
            {
                return mSuccess;
            }
            private set
            {
                mSuccess = value;
                if (mSuccess)
                {
                    this.Message = "Request completed successfully";
                }
            }
        }

        public string ErrorCode
        {
            get
            {
                return mErrorCode;
            }

            private set
            {
                mErrorCode = value;
                // Any other code, including null, clears Success. Both setters are private, so
                // nothing sets Success back to true after the constructor.
                if (string.Compare(mErrorCode, AvailErrorCodes.NoError, true) != 0)
                {
                    this.Success = false;
                }
            }
        }

        public string Message { get; set; }

        [Obsolete("Do not use this ever.")]
        public bool IsFatal { get; private set; }
    }
}
