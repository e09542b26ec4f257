/*
 * Builds immutable response descriptions through static factories, each setting a status code and,
 * optionally, content and extra headers. WebResponseWriter later turns Status, AdditionalHeaders
 * and Content into the response sent on the wire. Disposing a response also disposes its content,
 * so whoever owns the response owns the content too.
 */
using System.Net;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using LorleRix.Backend.Http;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response
{
    public partial class WebResponse : IWebResponse
    {
        /// <summary>
        /// When allowCors is true, only the shared wildcard Access-Control-Allow-Origin header is
        /// added; otherwise the headers are null, not an empty collection.
        /// </summary>
        public static IWebResponse CreateSuccess(
            IWebResponseContent responseContent = null,
            bool allowCors = false)
        {
            return new WebResponse(
                HttpStatusCode.OK,
                responseContent,
                allowCors == false ? null : new HttpHeaderCollection { AllowCorsHeader });
        }

        public static IWebResponse CreateNoContent()
        {
            return new WebResponse(HttpStatusCode.NoContent);
        }

        public static IWebResponse CreateBadRequest()
        {
            return CreateWithStatusCode(HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// A null or empty challenge yields a bare 401 with no WWW-Authenticate header.
        /// </summary>
        public static IWebResponse CreateUnauthorized(string authenticateHeader)
        {
            var additionalHeaders = string.IsNullOrEmpty(authenticateHeader)
                ? null
                : new HttpHeaderCollection { { "WWW-Authenticate", authenticateHeader } };

            return CreateWithStatusCode(HttpStatusCode.Unauthorized, null, additionalHeaders);
        }

        public static IWebResponse CreateForbidden()
        {
            return CreateWithStatusCode(HttpStatusCode.Forbidden);
        }

        public static IWebResponse CreateNotFound()
        {
            return CreateWithStatusCode(HttpStatusCode.NotFound);
        }

        public static IWebResponse CreateMethodNotAllowed()
        {
            return CreateWithStatusCode(HttpStatusCode.MethodNotAllowed);
        }

        public static IWebResponse CreateInternalServerError()
        {
            return CreateWithStatusCode(HttpStatusCode.InternalServerError);
        }

        public static IWebResponse CreateNotImplemented()
        {
            return CreateWithStatusCode(HttpStatusCode.NotImplemented);
        }

        /// <summary>
        /// Any status code is accepted; for a code missing from StatusTexts, Status carries only
        /// the number.
        /// </summary>
        public static IWebResponse CreateWithStatusCode(
            HttpStatusCode statusCode,
            IWebResponseContent content = null,
            IReadOnlyHttpHeaderCollection additionalHeaders = null)
        {
            return new WebResponse(statusCode, content, additionalHeaders);
        }

        /// <summary>
        /// One instance is shared by every CORS-enabled response that CreateSuccess builds.
        /// </summary>
        private static readonly HttpHeader AllowCorsHeader = new HttpHeader("Access-Control-Allow-Origin", "*");

        /// <summary>
        /// Example: 405 gives "405 Method Not Allowed", while an unlisted code such as 418 gives
        /// just "418".
        /// </summary>
        private static string GetStatus(HttpStatusCode statusCode)
        {
            if (StatusTexts.TryGetValue(statusCode, out var text) == false)
            {
                return ((int)statusCode).ToString();
            }

            return $"{(int)statusCode} {text}";
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// Computed from StatusCode on every read rather than stored.
        /// </summary>
        public string Status => GetStatus(StatusCode);

        public IReadOnlyHttpHeaderCollection AdditionalHeaders { get; }

        public IWebResponseContent Content { get; }

        private WebResponse(
            HttpStatusCode statusCode,
            IWebResponseContent content = null,
            IReadOnlyHttpHeaderCollection additionalHeaders = null)
        {
            StatusCode = statusCode;
            Content = content;
            AdditionalHeaders = additionalHeaders;
        }

        /// <summary>
        /// Content is null for status-only responses, hence the null-conditional call.
        /// </summary>
        public void Dispose()
        {
            Content?.Dispose();
        }
    }
}
