/*
 * Reports a failed request parse, optionally carrying the HTTP status code to answer with.
 */
using System.Net;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Request
{
    public class WebRequestParsingException : System.Exception
    {
        /// <summary>
        /// Null when the message-only constructor was used.
        /// </summary>
        public HttpStatusCode? StatusCode { get; }

        public WebRequestParsingException(string message) : base(message)
        {
        }

        /// <summary>
        /// The message embeds the enum name, e.g. "Request parsing failed with HTTP status code
        /// BadRequest."
        /// </summary>
        public WebRequestParsingException(HttpStatusCode statusCode) : this($"Request parsing failed with HTTP status code {statusCode}.", statusCode)
        {
        }

        public WebRequestParsingException(string message, HttpStatusCode statusCode) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
