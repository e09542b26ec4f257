/*
 * Carries the result of one executed request: status, content stream, headers, and any cookie
 * header strings, which HttpSession stores in its cookie container after the call.
 */
using System.Collections.Generic;
using System.Net;
using System.IO;
using VelreRa.Storage;

namespace LorleRix.Backend.Http
{
    public class HttpResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }

        public Stream Content { get; }

        public ContentType ContentType { get; set; }

        public string ErrorMessage { get; set; }

        public IReadOnlyHttpHeaderCollection Headers { get; }

        public IReadOnlyCollection<string> Cookies { get; set; }

        public HttpResponse(HttpStatusCode httpStatusCode, Stream content, HttpHeaderCollection headers = null)
        {
            HttpStatusCode = httpStatusCode;
            Content = content;
            // A null headers argument falls back to the shared empty collection, so Headers is
            // never null.
            Headers = headers ?? HttpHeaderCollection.Empty;
        }
    }
}
