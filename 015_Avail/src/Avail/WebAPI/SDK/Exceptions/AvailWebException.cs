/*
 * Turns an HTTP response into an exception carrying a coarse `ResponseStatus`, the numeric status
 * code and the reason phrase. The response constructor derives each of these through three static
 * helpers and passes them to the full constructor. The full constructor stores the values in
 * properties that only this class can set.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Avail.WebAPI.SDK.Exceptions
{
    public sealed class AvailWebException : Exception
    {
        public ResponseStatus ResponseStatus { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public string StatusDescription { get; private set; }

        /// <summary>
        /// Chains to the full constructor, so the message, inner exception and status are all
        /// computed from the same response before the base `Exception` is built.
        /// </summary>
        internal AvailWebException(HttpResponseMessage response)
            : this(GetExceptionMessage(response), GetInnerException(response), CalculateResponseStatus(response), response.StatusCode, response.ReasonPhrase)
        {
        }

        /// <summary>
        /// The setters are private, so these values cannot change after construction.
        /// </summary>
        internal AvailWebException(string errorMessage, Exception innerException, ResponseStatus responseStatus, HttpStatusCode httpStatusCode, string statusDescription)
            : base(errorMessage, innerException)
        {
            this.ResponseStatus = responseStatus;
            this.StatusCode = httpStatusCode;
            this.StatusDescription = statusDescription;
        }

        internal static string GetExceptionMessage(HttpResponseMessage response)
        {
            return string.Format("Request failed with status code {0}", response.StatusCode);
        }

        /// <summary>
        /// Returns null for a success code, so an exception built from a 2xx response has no inner
        /// exception.
        /// </summary>
        internal static Exception GetInnerException(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                return new HttpRequestException(GetExceptionMessage(response), null);

            return null;
        }

        /// <summary>
        /// 404 is treated as completed rather than as an error. For example, 500 gives `Error`,
        /// while 404 and 200 both give `Completed`.
        /// </summary>
        internal static ResponseStatus CalculateResponseStatus(HttpResponseMessage httpResponse)
        {
            if (!httpResponse.IsSuccessStatusCode && httpResponse.StatusCode != HttpStatusCode.NotFound)
                return ResponseStatus.Error;

            else
                return ResponseStatus.Completed;
        }
    }
}
