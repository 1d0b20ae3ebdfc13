using System;
using System.Net;

namespace MELVOLIN.Open311
{
    /// <summary>
    /// HTTP exception
    /// </summary>
    public class HttpException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        public HttpException(HttpStatusCode statusCode)
        {
            // Only the status code is kept here; the base message is the runtime default because
            // none is passed.
            StatusCode = statusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        /// <param name="httpStatusCode">The HTTP status code.</param>
        public HttpException(int httpStatusCode)
            : this((HttpStatusCode)httpStatusCode)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        /// <param name="message">The message.</param>
        public HttpException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            // The message goes to the base exception, so Message returns it unchanged, even when
            // it is null or empty.
            StatusCode = statusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        /// <param name="httpStatusCode">The HTTP status code.</param>
        /// <param name="message">The message.</param>
        public HttpException(int httpStatusCode, string message)
            : this((HttpStatusCode)httpStatusCode, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public HttpException(HttpStatusCode statusCode, string message, Exception inner)
            : base(message, inner)
        {
            // The inner exception is kept by the base class for callers that need the underlying
            // failure.
            StatusCode = statusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        /// <param name="httpStatusCode">The HTTP status code.</param>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public HttpException(int httpStatusCode, string message, Exception inner)
            : this((HttpStatusCode)httpStatusCode, message, inner)
        {
        }

        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>The status code.</value>
        public HttpStatusCode StatusCode { get; }
    }
}
