// Stand-in for Square's OkHttp 2 (Xamarin binding Square.OkHttp), replaced here: a call runs its request through
// System.Net.Http (one SocketsHttpHandler per call, with the client's timeouts, protocol and TLS trust), follows
// redirects as OkHttp does (up to 20; a change between http and https only with SSL redirects on; 307/308 only for
// GET and HEAD, the others continue as GET without a body) and throws failures as OkHttp's Java exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using Javax.Net.Ssl;
using Square.OkIO;

namespace Square.OkHttp
{
    public class Call : Java.Lang.Object
    {
        const int MaxFollowUps = 20;

        readonly OkHttpClient _client;
        readonly Request _request;
        readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        bool _executed;

        internal Call(OkHttpClient client, Request request)
        {
            _client = client;
            _request = request;
        }

        // Stops the call: a running Execute throws IOException("Canceled").
        public void Cancel()
        {
            _cancellation.Cancel();
        }

        public Response Execute()
        {
            lock (this)
            {
                if (_executed)
                {
                    throw new Java.Lang.IllegalStateException("Already Executed");
                }
                _executed = true;
            }

            var uri = _request.Url.Uri;
            var method = _request.Method;
            var body = _request.Body;
            var headers = _request.Headers.ToList();

            for (int followUps = 0; ; followUps++)
            {
                var (response, invoker) = Send(uri, method, body, headers);

                var location = response.Headers.Location;
                if (!_client.FollowRedirects || location == null || !IsRedirect((int)response.StatusCode))
                {
                    return ToResponse(response, invoker);
                }

                var target = location.IsAbsoluteUri ? location : new Uri(uri, location);
                if ((target.Scheme != "http" && target.Scheme != "https")
                    || (target.Scheme != uri.Scheme && !_client.FollowSslRedirects))
                {
                    return ToResponse(response, invoker);
                }

                var status = (int)response.StatusCode;
                if ((status == 307 || status == 308) && method != "GET" && method != "HEAD")
                {
                    return ToResponse(response, invoker);
                }

                if (followUps + 1 > MaxFollowUps)
                {
                    response.Dispose();
                    invoker.Dispose();
                    throw new Java.Net.ProtocolException("Too many follow-up requests: " + (followUps + 1));
                }

                response.Dispose();
                invoker.Dispose();

                if (status != 307 && status != 308 && method != "GET" && method != "HEAD" && method != "PROPFIND")
                {
                    method = "GET";
                    body = null;
                    headers.RemoveAll(h => h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)
                        || h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                        || h.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase));
                }

                // Credentials don't go to another host.
                if (!string.Equals(target.Host, uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    // OkHttp 2 drops the Authorization header whenever a redirect changes the
                    // host, the port or the scheme. This stub compares only the host, so a
                    // redirect to another port on the same host keeps the header, and so does one
                    // between http and https on that host.
                    headers.RemoveAll(h => h.Key.Equals("Authorization", StringComparison.OrdinalIgnoreCase));
                }

                uri = target;
            }
        }

        static bool IsRedirect(int status) => status == 300 || status == 301 || status == 302 || status == 303 || status == 307 || status == 308;

        (HttpResponseMessage, HttpMessageInvoker) Send(Uri uri, string method, RequestBody body, List<KeyValuePair<string, string>> headers)
        {
            SSLException tlsFailure = null;
            var handler = new SocketsHttpHandler
            {
                AllowAutoRedirect = false,
                UseCookies = false,
                AutomaticDecompression = DecompressionMethods.GZip,
                ConnectTimeout = _client.ConnectTimeoutMillis > 0 ? TimeSpan.FromMilliseconds(_client.ConnectTimeoutMillis) : Timeout.InfiniteTimeSpan,
            };
            if (uri.Scheme == "https")
            {
                var socketFactory = _client.SslSocketFactory ?? SSLSocketFactory.Default;
                var hostnameVerifier = _client.HostnameVerifier;
                handler.SslOptions = new SslClientAuthenticationOptions
                {
                    RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
                        socketFactory.ValidateServer(uri.Host, hostnameVerifier, certificate, chain, out _, out tlsFailure),
                };
            }
            var invoker = new HttpMessageInvoker(handler, true);

            var message = new HttpRequestMessage(new HttpMethod(method), uri);
            var http11 = _client.Protocols.Contains(Protocol.Http11) && !_client.Protocols.Contains(Protocol.Http2);
            message.Version = http11 ? HttpVersion.Version11 : HttpVersion.Version20;
            message.VersionPolicy = http11 ? HttpVersionPolicy.RequestVersionExact : HttpVersionPolicy.RequestVersionOrLower;

            if (body != null)
            {
                message.Content = new RequestBodyContent(body);
            }
            foreach (var header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    // Content headers: the body's own content type wins, as OkHttp sets it from the body.
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && body?.ContentType() != null)
                    {
                        continue;
                    }
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(_cancellation.Token))
            {
                // OkHttp applies the read timeout to each socket read and the write timeout to
                // each socket write. Here they become one deadline for the whole send, up to the
                // response headers, equal to their sum: the defaults of 10000 ms and 10000 ms give
                // 20 s. When either of them is 0 there is no deadline at all.
                var readAndWrite = _client.ReadTimeoutMillis + _client.WriteTimeoutMillis;
                if (_client.ReadTimeoutMillis > 0 && _client.WriteTimeoutMillis > 0)
                {
                    timeout.CancelAfter(TimeSpan.FromMilliseconds(readAndWrite));
                }
                try
                {
                    var response = invoker.SendAsync(message, timeout.Token).GetAwaiter().GetResult();
                    return (response, invoker);
                }
                catch (Exception e)
                {
                    invoker.Dispose();
                    throw ToJavaException(e, uri, tlsFailure);
                }
            }
        }

        Response ToResponse(HttpResponseMessage response, HttpMessageInvoker invoker)
        {
            var headers = response.Headers.Concat(response.Content.Headers)
                .SelectMany(h => h.Value.Select(v => new KeyValuePair<string, string>(h.Key, v)));
            var stream = response.Content.ReadAsStream();
            var body = new ResponseBody(new ResponseStream(stream, response, invoker, _client.ReadTimeoutMillis, _cancellation.Token));
            return new Response((int)response.StatusCode, response.ReasonPhrase ?? string.Empty, new Headers(headers), body);
        }

        Java.IO.IOException ToJavaException(Exception e, Uri uri, SSLException tlsFailure)
        {
            if (_cancellation.IsCancellationRequested)
            {
                return new Java.IO.IOException("Canceled");
            }
            if (e is OperationCanceledException)
            {
                return e.InnerException is TimeoutException
                    ? new Java.Net.SocketTimeoutException("failed to connect to " + uri.Host + " (port " + uri.Port + ") after " + _client.ConnectTimeoutMillis + "ms")
                    : new Java.Net.SocketTimeoutException("timeout");
            }
            if (tlsFailure != null)
            {
                return tlsFailure;
            }
            for (var inner = e; inner != null; inner = inner.InnerException)
            {
                if (inner is Java.IO.IOException javaException)
                {
                    return javaException;
                }
                if (inner is System.Security.Authentication.AuthenticationException)
                {
                    return new SSLHandshakeException("Handshake failed: " + inner.Message);
                }
                if (inner is System.Net.Sockets.SocketException socketException)
                {
                    return Java.Net.SocketExceptions.FromHost(socketException, uri.Host);
                }
                if (inner is HttpIOException io && io.HttpRequestError == HttpRequestError.ResponseEnded)
                {
                    return new Java.IO.IOException("unexpected end of stream on " + uri.GetLeftPart(UriPartial.Authority));
                }
            }
            return new Java.IO.IOException(e.Message);
        }

        // A request body sent as it is written: its content type and length from the body.
        sealed class RequestBodyContent : HttpContent
        {
            readonly RequestBody _body;

            public RequestBodyContent(RequestBody body)
            {
                _body = body;
                var contentType = body.ContentType()?.ToString();
                if (contentType != null)
                {
                    Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
            }

            protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                SerializeToStream(stream, context, CancellationToken.None);
                return Task.CompletedTask;
            }

            protected override void SerializeToStream(Stream stream, TransportContext context, CancellationToken cancellationToken)
            {
                using (var sink = new StreamSink(stream))
                {
                    _body.WriteTo(sink);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _body.ContentLength();
                return length >= 0;
            }
        }

        // The response's byte stream: each read within the read timeout; closing it ends the exchange.
        sealed class ResponseStream : Stream
        {
            readonly Stream _inner;
            readonly HttpResponseMessage _response;
            readonly HttpMessageInvoker _invoker;
            readonly long _readTimeoutMillis;
            readonly CancellationToken _cancellation;

            public ResponseStream(Stream inner, HttpResponseMessage response, HttpMessageInvoker invoker, long readTimeoutMillis, CancellationToken cancellation)
            {
                _inner = inner;
                _response = response;
                _invoker = invoker;
                _readTimeoutMillis = readTimeoutMillis;
                _cancellation = cancellation;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();
            }

            public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(_cancellation, cancellationToken))
                {
                    if (_readTimeoutMillis > 0)
                    {
                        timeout.CancelAfter(TimeSpan.FromMilliseconds(_readTimeoutMillis));
                    }
                    try
                    {
                        return await _inner.ReadAsync(buffer, offset, count, timeout.Token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                    {
                        throw _cancellation.IsCancellationRequested ? new Java.IO.IOException("Canceled") : new Java.Net.SocketTimeoutException("timeout");
                    }
                    catch (HttpIOException e) when (e.HttpRequestError == HttpRequestError.ResponseEnded)
                    {
                        throw new Java.IO.IOException("unexpected end of stream");
                    }
                }
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _inner.Dispose();
                    _response.Dispose();
                    _invoker.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
