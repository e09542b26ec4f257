// Stand-in for Square's OkHttp 2 (Xamarin binding Square.OkHttp), replaced here: the client, requests, request bodies,
// media types, cache control, calls, responses and headers that 010's OkHttpClientHandler uses. A call is a real HTTP
// exchange through System.Net.Http (SocketsHttpHandler); redirects are followed by the client's rules; failures are
// thrown as the Java exceptions OkHttp throws (IOException and its socket/SSL subclasses).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Java.Net;
using Java.Util.Concurrent;
using Javax.Net.Ssl;
using Square.OkIO;

namespace Square.OkHttp
{
    public sealed class Protocol : Java.Lang.Object
    {
        Protocol(string name, Version version)
        {
            Name = name;
            Version = version;
        }

        public static Protocol Http10 { get; } = new Protocol("http/1.0", System.Net.HttpVersion.Version10);

        public static Protocol Http11 { get; } = new Protocol("http/1.1", System.Net.HttpVersion.Version11);

        public static Protocol Http2 { get; } = new Protocol("h2", System.Net.HttpVersion.Version20);

        internal string Name { get; }

        internal Version Version { get; }

        public override string ToString() => Name;
    }

    public class OkHttpClient : Java.Lang.Object
    {
        internal IList<Protocol> Protocols { get; private set; } = new List<Protocol> { Protocol.Http2, Protocol.Http11 };

        internal SSLSocketFactory SslSocketFactory { get; private set; }

        internal IHostnameVerifier HostnameVerifier { get; private set; }

        internal long ConnectTimeoutMillis { get; private set; } = 10000;

        internal long ReadTimeoutMillis { get; private set; } = 10000;

        internal long WriteTimeoutMillis { get; private set; } = 10000;

        internal bool FollowSslRedirects { get; private set; } = true;

        public bool FollowRedirects { get; set; } = true;

        public OkHttpClient SetProtocols(IList<Protocol> protocols)
        {
            var list = protocols?.ToList() ?? throw new Java.Lang.IllegalArgumentException("protocols == null");
            // OkHttp 2 also throws when the list contains http/1.0 or a null entry. This stub
            // checks only that http/1.1 is present.
            if (!list.Contains(Protocol.Http11))
            {
                throw new Java.Lang.IllegalArgumentException("protocols doesn't contain http/1.1: " + string.Join(", ", list));
            }
            Protocols = list;
            return this;
        }

        public OkHttpClient SetSslSocketFactory(SSLSocketFactory sslSocketFactory)
        {
            SslSocketFactory = sslSocketFactory;
            return this;
        }

        public OkHttpClient SetHostnameVerifier(IHostnameVerifier hostnameVerifier)
        {
            HostnameVerifier = hostnameVerifier;
            return this;
        }

        // 0 means no timeout.
        public void SetConnectTimeout(long timeout, TimeUnit unit) => ConnectTimeoutMillis = Millis(timeout, unit);

        public void SetReadTimeout(long timeout, TimeUnit unit) => ReadTimeoutMillis = Millis(timeout, unit);

        public void SetWriteTimeout(long timeout, TimeUnit unit) => WriteTimeoutMillis = Millis(timeout, unit);

        public OkHttpClient SetFollowSslRedirects(bool followProtocolRedirects)
        {
            FollowSslRedirects = followProtocolRedirects;
            return this;
        }

        public Call NewCall(Request request) => new Call(this, request);

        static long Millis(long timeout, TimeUnit unit)
        {
            if (timeout < 0)
            {
                throw new Java.Lang.IllegalArgumentException("timeout < 0");
            }
            if (unit == null)
            {
                throw new Java.Lang.IllegalArgumentException("unit == null");
            }
            // OkHttp 2 also throws "Timeout too large." when the result exceeds int.MaxValue
            // milliseconds, and "Timeout too small." when a positive timeout rounds to 0 ms. Here
            // any non-negative value is taken, so a sub-millisecond timeout becomes 0, which means
            // no timeout.
            return unit.ToMillis(timeout);
        }
    }

    public sealed class MediaType : Java.Lang.Object
    {
        readonly string _mediaType;

        MediaType(string mediaType)
        {
            _mediaType = mediaType;
        }

        // The media type of a "type/subtype; parameter=value" string; null when it isn't one.
        public static MediaType Parse(string value)
        {
            if (value == null || !System.Net.Http.Headers.MediaTypeHeaderValue.TryParse(value.Trim(), out _))
            {
                return null;
            }
            return new MediaType(value.Trim());
        }

        public override string ToString() => _mediaType;
    }

    public sealed class CacheControl : Java.Lang.Object
    {
        CacheControl(bool noCache)
        {
            NoCacheDirective = noCache;
        }

        internal bool NoCacheDirective { get; }

        public override string ToString() => NoCacheDirective ? "no-cache" : string.Empty;

        public sealed class Builder : Java.Lang.Object
        {
            bool _noCache;

            // Don't accept an unvalidated cached response.
            public Builder NoCache()
            {
                _noCache = true;
                return this;
            }

            public CacheControl Build() => new CacheControl(_noCache);
        }
    }

    public abstract class RequestBody : Java.Lang.Object
    {
        public abstract MediaType ContentType();

        // -1 when the length is unknown.
        public virtual long ContentLength() => -1;

        public abstract void WriteTo(IBufferedSink sink);
    }

    public sealed class Request : Java.Lang.Object
    {
        Request(Builder builder)
        {
            Url = builder.UrlValue;
            Method = builder.MethodValue;
            Body = builder.BodyValue;
            Headers = builder.HeaderList.ToList();
        }

        internal URL Url { get; }

        internal string Method { get; }

        internal RequestBody Body { get; }

        internal IReadOnlyList<KeyValuePair<string, string>> Headers { get; }

        public sealed class Builder : Java.Lang.Object
        {
            internal URL UrlValue { get; private set; }

            internal string MethodValue { get; private set; } = "GET";

            internal RequestBody BodyValue { get; private set; }

            internal List<KeyValuePair<string, string>> HeaderList { get; } = new List<KeyValuePair<string, string>>();

            public Builder Url(URL url)
            {
                UrlValue = url ?? throw new Java.Lang.IllegalArgumentException("url == null");
                return this;
            }

            // GET and HEAD take no body; POST, PUT and PATCH need one.
            public Builder Method(string method, RequestBody body)
            {
                if (string.IsNullOrEmpty(method))
                {
                    throw new Java.Lang.IllegalArgumentException("method == null || method.length() == 0");
                }
                if (body != null && (method == "GET" || method == "HEAD"))
                {
                    throw new Java.Lang.IllegalArgumentException("method " + method + " must not have a request body.");
                }
                if (body == null && (method == "POST" || method == "PUT" || method == "PATCH"))
                {
                    throw new Java.Lang.IllegalArgumentException("method " + method + " must have a request body.");
                }
                MethodValue = method;
                BodyValue = body;
                return this;
            }

            public Builder AddHeader(string name, string value)
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new Java.Lang.IllegalArgumentException("name == null or empty");
                }
                // OkHttp's header builder also rejects control and non-ASCII characters in the
                // name and the value. This stub checks the name only for null or empty and the
                // value only for null.
                HeaderList.Add(new KeyValuePair<string, string>(name, value ?? throw new Java.Lang.IllegalArgumentException("value == null")));
                return this;
            }

            // Sets the request's Cache-Control header; an empty one removes it.
            public Builder CacheControl(CacheControl cacheControl)
            {
                HeaderList.RemoveAll(h => string.Equals(h.Key, "Cache-Control", StringComparison.OrdinalIgnoreCase));
                var value = cacheControl?.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    HeaderList.Add(new KeyValuePair<string, string>("Cache-Control", value));
                }
                return this;
            }

            public Request Build()
            {
                if (UrlValue == null)
                {
                    throw new Java.Lang.IllegalStateException("url == null");
                }
                return new Request(this);
            }
        }
    }

    // Response headers: names are matched without regard to case.
    public sealed class Headers : Java.Lang.Object
    {
        readonly List<KeyValuePair<string, string>> _headers;

        internal Headers(IEnumerable<KeyValuePair<string, string>> headers)
        {
            _headers = headers.ToList();
        }

        // The header names, each once, in case-insensitive order.
        public ICollection<string> Names()
        {
            return _headers.Select(h => h.Key).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        // The last value of the named header; null if there is none.
        public string Get(string name)
        {
            for (int i = _headers.Count - 1; i >= 0; i--)
            {
                if (string.Equals(_headers[i].Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return _headers[i].Value;
                }
            }
            return null;
        }
    }

    public sealed class ResponseBody : Java.Lang.Object
    {
        readonly Stream _stream;

        internal ResponseBody(Stream stream)
        {
            _stream = stream;
        }

        public Stream ByteStream() => _stream;
    }

    public sealed class Response : Java.Lang.Object
    {
        readonly int _code;
        readonly string _message;
        readonly Headers _headers;
        readonly ResponseBody _body;

        internal Response(int code, string message, Headers headers, ResponseBody body)
        {
            _code = code;
            _message = message;
            _headers = headers;
            _body = body;
        }

        public int Code() => _code;

        public string Message() => _message;

        public Headers Headers() => _headers;

        public ResponseBody Body() => _body;
    }
}
