using System;

namespace FieldServiceApp.Helpers.Swagger.Client
{
    /// <summary>
    /// An error returned by the Lannevia API, or a failure to reach it (error code 0).
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// The HTTP status code, or 0 when the server could not be reached.
        /// </summary>
        public int ErrorCode { get; }

        /// <summary>
        /// The body of the error response.
        /// </summary>
        public object ErrorContent { get; }

        /// <summary>
        /// errorContent is optional, so a failure with only a status code and a message needs no
        /// response body.
        /// </summary>
        public ApiException(int errorCode, string message, object errorContent = null) : base(message)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent;
        }
    }
}
