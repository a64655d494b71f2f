using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// The answer of AuthorizationService: allowed, or denied with the prompt to show and one of
    /// the AvailErrorCodes values.
    /// </summary>
    public class AuthorizationResult : IAuthorizationResult
    {
        #region properties
        public AlertTypes AlertType { get; set; }
        public bool Result { get; }
        public string Message { get; }
        public string ErrorCode { get; }
        #endregion

        #region constructors
        private AuthorizationResult(bool result, AlertTypes alertType, string errorCode, string message)
        {
            Result = result;
            AlertType = alertType;
            ErrorCode = errorCode;
            Message = message;
        }
        #endregion

        #region methods
        public static AuthorizationResult Allow()
        {
            return new AuthorizationResult(true, AlertTypes.None, AvailErrorCodes.NoError, string.Empty);
        }

        public static AuthorizationResult Deny(AlertTypes alertType, string errorCode, string message)
        {
            return new AuthorizationResult(false, alertType, errorCode, message);
        }
        #endregion
    }
}
