/*
 * Describes one outgoing call that HttpSession runs: a path relative to the session's endpoint,
 * plus query parameters, headers, method, timeout, and options for the request body or an output
 * file. The defaults are GET, a 30-second timeout and following redirects.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace LorleRix.Backend.Http
{
    public class HttpRequest
    {
        public HttpHeaderCollection Headers { get; } = new HttpHeaderCollection();

        public QueryParameterCollection QueryParameters { get; } = new QueryParameterCollection();

        public string RelativeUrl { get; }

        public HttpMethod Method { get; set; } = HttpMethod.Get;

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        public bool FollowRedirects { get; set; } = true;

        public EntityStreamProvider EntityStreamProvider { get; set; }

        public Func<Stream, Task> EntityStreamWriter { get; set; }

        public ICrossPlatformFile OutputFile { get; set; }

        public bool SuppressLoggingNotFoundErrors { get; set; }

        public HttpRequest(string relativeUrl)
        {
            // The URL is fixed at construction, and HttpSession resolves it against the endpoint's
            // base URI.
            RelativeUrl = relativeUrl;
        }
    }
}
