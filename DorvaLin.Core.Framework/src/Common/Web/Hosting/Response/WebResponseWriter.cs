/*
 * Writes an HTTP/1.1 response: first the header lines, which are produced lazily from the
 * response, then the content body if there is one. The header sequence ends with an empty string,
 * which marks the end of the headers. Caching headers come either from the caller's own
 * Cache-Control header or from the content's CacheDuration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response
{
    internal class WebResponseWriter : IWebResponseWriter
    {
        public async Task WriteAsync(IWebResponse response, IWebResponseStream responseStream, CancellationToken cancellationToken)
        {
            await responseStream.WriteLinesAsync(GetResponseHeaderLines(response));

            // Content of unknown length (null) is still written; only content known to be empty is
            // skipped.
            if (response.Content != null && (response.Content.Length == null || response.Content.Length > 0))
            {
                await response.Content.WriteAsync(responseStream);
            }
        }

        private IEnumerable<string> GetResponseHeaderLines(IWebResponse response)
        {
            yield return $"HTTP/1.1 {response.Status}";

            TimeSpan? cacheDuration = null;
            if (response.Content != null)
            {
                // A null or zero Length emits no Content-Length header, because the lifted
                // comparison with null is false.
                if (response.Content.Length > 0)
                {
                    yield return $"Content-Length: {response.Content.Length}";
                }

                var contentType = response.Content.ContentType;
                if (contentType.MimeTypeValid == true)
                {
                    var headerValue = contentType.MimeType;
                    if (contentType.CharsetValid == true)
                    {
                        // Example: text/html with charset UTF-8 becomes "text/html;
                        // charset=utf-8".
                        headerValue += "; charset=" + contentType.Charset.ToLowerInvariant();
                    }

                    yield return $"Content-Type: {headerValue}";
                }

                cacheDuration = response.Content.CacheDuration;
            }

            var hasCacheControlHeader = false;
            if (response.AdditionalHeaders != null)
            {
                // A caller-supplied Cache-Control header suppresses all of the writer's own
                // caching headers below.
                hasCacheControlHeader = response.AdditionalHeaders.Contains("Cache-Control");

                foreach (var responseHeader in response.AdditionalHeaders)
                {
                    yield return $"{responseHeader.Name}: {responseHeader.Value}";
                }
            }

            // Every response asks the client to close the connection after it.
            yield return "Connection: close";

            if (!hasCacheControlHeader)
            {
                // Example: a 90-second duration gives "Cache-Control: max-age=90"; no content, a
                // null duration or a zero duration falls through to the no-cache block.
                if (cacheDuration.HasValue && cacheDuration.Value.TotalSeconds != 0)
                {
                    yield return $"Cache-Control: max-age={cacheDuration.Value.TotalSeconds}";
                }
                else
                {
                    yield return "Cache-Control: no-cache, no-store, must-revalidate";
                    yield return "Pragma: no-cache";
                    yield return "Expires: 0";
                }
            }

            yield return string.Empty;
        }
    }
}
