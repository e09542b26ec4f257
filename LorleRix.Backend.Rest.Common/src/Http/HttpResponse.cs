using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace VelreRa.Http
{
    /// <summary>
    /// The server's answer: status, body stream (null when it went into a file) and the first
    /// value of each header.
    /// </summary>
    public class HttpResponse
    {
        public HttpStatusCode HttpStatusCode { get; }

        public Stream Content { get; }

        public string ContentType { get; set; }

        /// <summary>
        /// Header names match without regard to case.
        /// </summary>
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public HttpResponse(HttpStatusCode httpStatusCode, Stream content)
        {
            HttpStatusCode = httpStatusCode;
            Content = content;
        }
    }
}
