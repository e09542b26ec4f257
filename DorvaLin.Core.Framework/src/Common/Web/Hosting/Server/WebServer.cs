/*
 * Runs an HTTP-style server. StartAsync creates a listener wired to HandleClientAsync, starts it,
 * and then builds the root router from the listener's base URI and security. Each client
 * connection is parsed into a request, checked against the supported methods, dispatched by path
 * through the router, and the response is written back and then disposed. Stop cancels in-flight
 * parsing and writing through the shared cancellation source, stops the listener, and replaces the
 * source so a later start gets a fresh token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
    internal class WebServer : IWebServer
    {
        private static readonly ILogger Logger = LogManager.Get<WebServer>();

        /// <summary>
        /// Uses the default ordinal, case-sensitive comparer, so "get" or "PATCH" is answered with
        /// 501 Not Implemented.
        /// </summary>
        private static readonly ISet<string> SupportedMethods = new HashSet<string>
        {
            "HEAD",
            "GET",
            "POST",
            "PUT",
            "DELETE"
        };

        private readonly IWebServerListenerFactory _webServerListenerFactory;
        private readonly IWebServerRouterFactory _webServerRouterFactory;
        private readonly IWebRequestParser _webRequestParser;
        private readonly IWebResponseWriter _webResponseWriter;
        private IWebServerListener _listener;
        private Uri _baseUri;

        public IWebServerSecurity Security
        {
            get
            {
                // Null until StartAsync has created a listener.
                return _listener?.Security;
            }
        }

        public IWebServerRootRouter Router { get; private set; }

        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public WebServer(IWebServerListenerFactory webServerListenerFactory, IWebServerRouterFactory webServerRouterFactory, IWebRequestParser webRequestParser, IWebResponseWriter webResponseWriter)
        {
            _webServerListenerFactory = webServerListenerFactory;
            _webServerRouterFactory = webServerRouterFactory;
            _webRequestParser = webRequestParser;
            _webResponseWriter = webResponseWriter;
        }

        public async Task StartAsync()
        {
            try
            {
                _listener = _webServerListenerFactory.Create(HandleClientAsync);
                await _listener.StartAsync().ConfigureAwait(false);
                _baseUri = _listener.BaseUri;
                Router = _webServerRouterFactory.CreateRootRouter(_baseUri, _listener.Security);
            }
            catch (Exception ex)
            {
                // Start failures are only logged; the returned task still completes normally.
                Logger.Error("Failed starting the web listener.", ex);
            }
        }

        public void Stop()
        {
            try
            {
                // Signals the token passed to every parse and write still in progress.
                _cancellationTokenSource.Cancel();
            }
            catch (OperationCanceledException)
            {
                // Ignored
            }
            catch (Exception ex)
            {
                Logger.Error("Failed canceling existing requests.", ex);
            }

            try
            {
                _listener.Stop();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed stopping the web listener.", ex);
            }

            // A cancelled source stays cancelled, so a new one is needed for requests after a
            // restart.
            _cancellationTokenSource = new CancellationTokenSource();
        }

        private async Task HandleClientAsync(IWebRequestStream requestStream, IWebResponseStream responseStream)
        {
            IWebResponse response = null;

            try
            {
                try
                {
                    var request = await _webRequestParser
                        .ParseAsync(requestStream, _baseUri, _cancellationTokenSource.Token)
                        .ConfigureAwait(false);

                    response = await HandleRequestAsync(request).ConfigureAwait(false);
                }
                catch (WebRequestParsingException ex)
                {
                    Logger.Error("Error while parsing web request.", ex);

                    // A status code carried by the parsing exception wins; otherwise the client
                    // gets 400 Bad Request.
                    response = ex.StatusCode.HasValue
                        ? WebResponse.CreateWithStatusCode(ex.StatusCode.Value)
                        : WebResponse.CreateBadRequest();
                }

                // Write failures, including cancellation, are only logged so the finally block
                // still disposes the response.
                try
                {
                    await _webResponseWriter
                        .WriteAsync(response, responseStream, _cancellationTokenSource.Token)
                        .ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.Error("Error while writing web response.", ex);
                }
            }
            finally
            {
                // Response is null when an exception other than WebRequestParsingException escapes
                // parsing; that exception still propagates after this block.
                response?.Dispose();
            }
        }

        private async Task<IWebResponse> HandleRequestAsync(IWebRequest request)
        {
            IWebResponse response;

            try
            {
                if (!SupportedMethods.Contains(request.Method))
                {
                    response = WebResponse.CreateNotImplemented();
                }
                else
                {
                    var path = WebPath.FromRelativePath(request.Path);
                    response = await Router.HandleRequestAsync(request, path).ConfigureAwait(false);
                    // A null result from the router means no route matched, so the client gets
                    // 404.
                    response = response ?? WebResponse.CreateNotFound();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error while serving web request.", ex);
                // Any failure, including in path conversion or routing, becomes 500 instead of
                // reaching HandleClientAsync.
                response = WebResponse.CreateInternalServerError();
            }

            return response;
        }
    }
}
