/*
 * Parses a JSON description of a REST call and turns it into a backend HttpRequest. The
 * description holds a path, a method, a base64 body and header pairs. The constructor reads each
 * of these once into readonly fields. ToHttpRequest then prefixes a base path, copies the headers
 * and adds default Content-Type and Accept values. The body is not decoded up front; the request
 * gets a stream provider wrapping CreateBodyStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VelreRa.Util;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;

namespace DorvaLin.Core.Framework.WebApp.Rest
{
    public class WebAppRestRequest
    {
        private readonly String _path;
        private readonly HttpMethod _method;
        private readonly String _body;
        private readonly KeyValuePair<String, String>[] _headers;

        public WebAppRestRequest(String requestJson)
        {
            // JObject.Parse throws if the text is not valid JSON or its root is not an object.
            var requestJObject = JObject.Parse(requestJson);

            _path    = ReadPath(requestJObject);
            _method  = ReadMethod(requestJObject);
            _body    = ReadBody(requestJObject);
            _headers = ReadHeaders(requestJObject);
        }

        private KeyValuePair<String, String>[] ReadHeaders(JObject requestJObject)
        {
            var jHeaders = requestJObject["headers"];

            if (jHeaders == null)
            {
                return new KeyValuePair<String, String>[0];
            }

            // Each header item is read as a two-element array [name, value]. For example,
            // [["Accept","text/plain"]] gives one pair, Accept=text/plain.
            return jHeaders.Select(headerItem =>
                new KeyValuePair<String, String>(
                    headerItem[0].Value<String>(),
                    headerItem[1].Value<String>()

                )).ToArray();
        }

        private String ReadPath(JObject requestJObject)
        {
            var path = requestJObject["path"]?.Value<String>() ?? String.Empty;
            // Leading slashes are stripped, so "/api/items" becomes "api/items". ToHttpRequest
            // joins the path to basePath with no separator of its own.
            return path.TrimStart('/');
        }

        private HttpMethod ReadMethod(JObject requestJObject)
        {
            var methodString = requestJObject["method"]?.Value<String>();
            // A missing or empty method defaults to GET. Any other string, such as "PATCH", is
            // used as given.
            return !String.IsNullOrEmpty(methodString) ? new HttpMethod(methodString) : HttpMethod.Get;
        }

        private String ReadBody(JObject requestJObject)
        {
            var jBody = requestJObject["body"];
            // The body is kept as raw base64 text. CreateBodyStream decodes it.
            return jBody?.Value<String>();
        }

        public HttpRequest ToHttpRequest(String basePath)
        {
            // This is plain concatenation: basePath "svc/" and path "items" give "svc/items".
            var result = new HttpRequest(basePath + _path.TrimStart('/'))
            {
                Method               = _method,
                EntityStreamProvider = new EntityStreamProvider(CreateBodyStream)
            };

            // Names are compared case-insensitively, so a caller's "content-type" suppresses the
            // default "Content-Type".
            var headerNames = new HashSet<String>(StringComparer.OrdinalIgnoreCase);

            foreach (var header in _headers)
            {
                result.Headers.Add(header.Key, header.Value);
                headerNames.Add(header.Key);
            }

            // The JSON Content-Type default is added only when there is a body to send.
            if (!String.IsNullOrEmpty(_body))
            {
                AddHttpHeaderIfMissing(headerNames, result.Headers, "Content-Type", "application/json");
            }

            AddHttpHeaderIfMissingOrHasValue(headerNames, result.Headers, "Accept", "*/*", "application/json");

            return result;
        }

        private Task<Stream> CreateBodyStream()
        {
            if (String.IsNullOrEmpty(_body))
            {
                // An empty or missing body yields Stream.Null instead of attempting a base64
                // decode.
                return Task.FromResult(Stream.Null);
            }

            var stream = Base64StreamConverter.ConvertBase64ToStream(_body);
            return Task.FromResult(stream);
        }

        private void AddHttpHeaderIfMissing(ISet<String> headerNames, HttpHeaderCollection headers, String headerName, String defaultValue)
        {
            if (!headerNames.Contains(headerName))
            {
                headers.Add(headerName, defaultValue);
            }
        }

        /// <summary>
        /// Only the first value of the header is compared. If it matches, every value under that
        /// name is removed before the default is added, so exactly one remains.
        /// </summary>
        private void AddHttpHeaderIfMissingOrHasValue(ISet<String> headerNames, HttpHeaderCollection headers, String headerName, String valueToOverwrite, String defaultValue)
        {
            if (!headerNames.Contains(headerName))
            {
                headers.Add(headerName, defaultValue);
                return;
            }

            var value = headers.Get(headerName).FirstOrDefault()?.Value;

            if (!String.IsNullOrEmpty(value) && String.Equals(value, valueToOverwrite, StringComparison.OrdinalIgnoreCase))
            {
                headers.RemoveAll(headerName);
                headers.Add(headerName, defaultValue);
            }
        }
    }
}
