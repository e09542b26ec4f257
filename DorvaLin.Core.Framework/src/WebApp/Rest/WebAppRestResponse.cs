/*
 * Converts a backend HttpResponse, or a bare status code, into a JSON string with status,
 * statusText, a base64 body and header pairs. The header pairs have the same [name, value] shape
 * that WebAppRestRequest reads. The body is encoded once in the constructor, and ToJson only
 * assembles fields that already exist.
 */
using System;
using System.Linq;
using System.Net;
using VelreRa.Util;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;

namespace DorvaLin.Core.Framework.WebApp.Rest
{
    public class WebAppRestResponse
    {
        private readonly Int32 _statusCode;

        private readonly String _statusText;

        private readonly String _body = String.Empty;

        private readonly IReadOnlyHttpHeaderCollection _headers;

        /// <summary>
        /// This constructor first chains to the status-code constructor, then replaces the empty
        /// default body and sets the headers.
        /// </summary>
        public WebAppRestResponse(HttpResponse httpResponse) : this(httpResponse.HttpStatusCode)
        {
            _body    = ReadBody(httpResponse);
            _headers = httpResponse.Headers;
        }

        public WebAppRestResponse(HttpStatusCode statusCode)
        {
            _statusCode = (Int32)statusCode;
            // statusText is the enum member name, so NotFound gives "NotFound". A code with no
            // named member gives its number as text.
            _statusText = statusCode.ToString();
        }

        private String ReadBody(HttpResponse httpResponse)
        {
            if (httpResponse.Content != null)
            {
                return Base64StreamConverter.ConvertStreamToBase64(httpResponse.Content);
            }

            return String.Empty;
        }

        public String ToJson()
        {
            var result = new JObject
            {
                ["status"]     = _statusCode,
                ["statusText"] = _statusText,
            };

            // An empty body and missing or empty headers are left out of the JSON. A status-only
            // response gives {"status":404,"statusText":"NotFound"}.
            if (!String.IsNullOrEmpty(_body))
            {
                result["body"] = _body;
            }

            if (_headers != null && _headers.Any())
            {
                var headers = new JArray();

                foreach (var header in _headers)
                {
                    // Each header becomes a [name, value] array inside the "headers" array.
                    headers.Add(new JArray(header.Name, header.Value));
                }

                result["headers"] = headers;
            }

            return result.ToString();
        }
    }
}
