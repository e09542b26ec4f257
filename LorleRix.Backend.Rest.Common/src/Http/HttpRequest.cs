using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using VelreRa.Storage;

namespace VelreRa.Http
{
    /// <summary>
    /// One request to the server, relative to the login's web service; the HTTP executor puts the
    /// service's address in front.
    /// </summary>
    public class HttpRequest
    {
        /// <summary>
        /// Path and query below the service's base path, e.g. "v6.0/type/address?fields=NAME".
        /// </summary>
        public string RelativeUrl { get; }

        public HttpMethod Method { get; set; } = HttpMethod.Get;

        /// <summary>
        /// Header names match without regard to case.
        /// </summary>
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The body; only POST and PUT send it.
        /// </summary>
        public Stream EntityStream { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// When set, the answer's body is written into this file instead of being handed back.
        /// </summary>
        public ICrossPlatformFile OutputFile { get; set; }

        /// <summary>
        /// False for calls that the server answers without a login.
        /// </summary>
        public bool UseAuthentication { get; set; } = true;

        public HttpRequest(string relativeUrl)
        {
            RelativeUrl = relativeUrl;
        }
    }
}
