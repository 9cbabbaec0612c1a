using System;

namespace IO.Swagger.Client
{
    /// <summary>
    /// A reply with a failed status; <see cref="ErrorCode"/> is the HTTP status code.
    /// </summary>
    public class ApiException : Exception
    {
        public int ErrorCode { get; }

        public string ErrorContent { get; }

        public ApiException(int errorCode, string message, string errorContent = null) : base(message)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent;
        }
    }
}
