/*
 * Serves web-app content to an embedded web host, either from local packages or by proxying
 * requests to the backend. GetInAppContent always yields proxied content. GetWidgetContent yields
 * content that, when attached to a hosting session, serves the widget from the locally stored
 * widget and API packages if both exist and register without error, and otherwise falls back to
 * the proxy. Attaching registers request handlers on the hosting session under the "apps/content"
 * route. ComposeUri maps a content-relative URI onto that route, and Dispose removes the handlers
 * and releases any packages held.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Storage.Files.WebApp;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Session;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.WebApp.Content
{
    partial class WebAppContentRepository : IWebAppContentRepository
    {
        /// <summary>
        /// Together these two segments form the "apps/content" base route, shared by proxied and
        /// local handlers and by every ComposeUri.
        /// </summary>
        private const string PATH_APPS = "apps";
        private const string PATH_APPS_CONTENT = "content";

        protected static readonly ILogger Logger = LogManager.Get<WebAppContentRepository>();

        private readonly IWebAppPackageRepository _webAppPackageRepository;
        private readonly IBackendSession _backendSession;
        private readonly IProductKeyProvider _productKeyProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        /// <summary>
        /// Created once per repository, so every widget content object from GetWidgetContent shares
        /// the same cached API package contents.
        /// </summary>
        private readonly SessionAwareSingleValueCache<LocalWebAppApiPackageContents> _apiPackageContentsCache;

        public WebAppContentRepository(IWebAppPackageRepository webAppPackageRepository, IBackendSession backendSession, IProductKeyProvider productKeyProvider, IDeviceInfoProvider deviceInfoProvider, ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _webAppPackageRepository = webAppPackageRepository;
            _backendSession = backendSession;
            _productKeyProvider = productKeyProvider;
            _deviceInfoProvider = deviceInfoProvider;
            // The session-aware cache is later passed where a VelreRa.Caching.SingleValueCache is
            // expected, so the one instance is handed to every widget session.
            _apiPackageContentsCache = new SessionAwareSingleValueCache<LocalWebAppApiPackageContents>(sessionAwareCacheManager);
        }

        /// <summary>
        /// Each call creates a new object, and no handler is registered until
        /// AttachToHostingSessionAsync runs.
        /// </summary>
        public IWebAppContent GetInAppContent(string inAppId)
        {
            // The in-app id becomes the content sub-path, so URIs take the form
            // apps/content/{inAppId}/{relativeUri}.
            return new ProxiedWebAppContent(_backendSession, _productKeyProvider, _deviceInfoProvider, inAppId);
        }

        public IWebAppContent GetWidgetContent(string inAppId, string widgetId)
        {
            return new LocalOrProxiedWebAppContent(_webAppPackageRepository, _backendSession, _productKeyProvider, _deviceInfoProvider, _apiPackageContentsCache, inAppId, widgetId);
        }

        private class ProxiedWebAppContent : IWebAppContent
        {
            private readonly IBackendSession _backendSession;
            private readonly IProductKeyProvider _productKeyProvider;
            private readonly IDeviceInfoProvider _deviceInfoProvider;
            private readonly string _path;

            public ProxiedWebAppContent(IBackendSession backendSession, IProductKeyProvider productKeyProvider, IDeviceInfoProvider deviceInfoProvider, string path)
            {
                _backendSession = backendSession;
                _productKeyProvider = productKeyProvider;
                _deviceInfoProvider = deviceInfoProvider;
                _path = path;
            }

            public Task<IWebAppContentHostingSession> AttachToHostingSessionAsync(IWebHostingSession hostingSession)
            {
                // Nothing here awaits; the proxy handler is registered synchronously by the
                // session's constructor, and the result is wrapped in a completed task.
                return Task.FromResult<IWebAppContentHostingSession>(new ProxiedWebAppContentHostingSession(_backendSession, _productKeyProvider, _deviceInfoProvider, hostingSession, _path));
            }
        }

        private class ProxiedWebAppContentHostingSession : IWebAppContentHostingSession
        {
            private readonly IDeviceInfoProvider _deviceInfoProvider;
            private readonly IWebHostingSession _hostingSession;
            private readonly string _contentSubPath;

            public ProxiedWebAppContentHostingSession(IBackendSession backendSession, IProductKeyProvider productKeyProvider, IDeviceInfoProvider deviceInfoProvider, IWebHostingSession hostingSession, string contentSubPath)
            {
                _deviceInfoProvider = deviceInfoProvider;
                _hostingSession = hostingSession;
                _contentSubPath = contentSubPath;

                // Registering in the constructor means that creating this object changes the
                // hosting session; Dispose must run to remove the route. Any method on
                // apps/content and its sub-paths goes to a REST proxy whose base path is
                // v3.0/apps/content.
                hostingSession.RegisterHandler("*", WebPath.FromPathSegments(PATH_APPS, PATH_APPS_CONTENT), WebDynamicRouteType.ExactAndSubPaths,
                                               new RestProxyWebRequestHandler(backendSession, productKeyProvider, WebPath.FromPathSegments("v3.0", PATH_APPS, PATH_APPS_CONTENT)));
            }

            /// <summary>
            /// Throws WebAppContentUnavailableException when the device reports no server
            /// connection, before any URI is built.
            /// </summary>
            public Uri ComposeUri(Uri relativeUri)
            {   /// Since IServerRepository.Ping() can't be relied upon with currently implemented backends,
                /// let's make content hosting fail as fast as possible.
                if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
                {
                    throw new WebAppContentUnavailableException();
                }

                // Example: with a sub-path of "shop/cart" and a relative URI of "index.html", this
                // builds "apps/content/shop/cart/index.html", which lies under the route
                // registered by the constructor.
                var effectiveRelativeUri = new Uri($"{PATH_APPS}/{PATH_APPS_CONTENT}/{_contentSubPath}/{relativeUri}", UriKind.Relative);
                return _hostingSession.ComposeUri(effectiveRelativeUri);
            }

            public void Dispose()
            {
                // Uses the same method and path as the constructor's registration.
                _hostingSession.UnregisterHandlers("*", WebPath.FromPathSegments(PATH_APPS, PATH_APPS_CONTENT));
            }
        }

        private class LocalOrProxiedWebAppContent : IWebAppContent
        {
            private readonly IWebAppPackageRepository _webAppPackageRepository;
            private readonly IBackendSession _backendSession;
            private readonly IProductKeyProvider _productKeyProvider;
            private readonly IDeviceInfoProvider _deviceInfoProvider;
            /// <summary>
            /// Typed as the base cache type, so the repository's session-aware cache passes through
            /// unchanged to the local hosting session.
            /// </summary>
            private readonly VelreRa.Caching.SingleValueCache<LocalWebAppApiPackageContents> _apiPackageContentsCache;
            private readonly string _inAppId;
            private readonly string _widgetId;

            public LocalOrProxiedWebAppContent(IWebAppPackageRepository webAppPackageRepository, IBackendSession backendSession, IProductKeyProvider productKeyProvider, IDeviceInfoProvider deviceInfoProvider, VelreRa.Caching.SingleValueCache<LocalWebAppApiPackageContents> apiPackageContentsCache, string inAppId, string widgetId)
            {
                _webAppPackageRepository = webAppPackageRepository;
                _backendSession = backendSession;
                _productKeyProvider = productKeyProvider;
                _deviceInfoProvider = deviceInfoProvider;
                _apiPackageContentsCache = apiPackageContentsCache;
                _inAppId = inAppId;
                _widgetId = widgetId;
            }

            public async Task<IWebAppContentHostingSession> AttachToHostingSessionAsync(IWebHostingSession hostingSession)
            {
                // A null package means the widget is not stored locally. No resources are held
                // yet, so the method can fall back straight to the proxy.
                var widgetPackage = await _webAppPackageRepository.GetWidgetPackageAsync(_inAppId, _widgetId);
                if (widgetPackage == null)
                {
                    /// Widget package is not locally available.
                    return CreateProxiedHostingSession(hostingSession);
                }

                var apiPackage = await _webAppPackageRepository.GetApiPackageAsync();
                if (apiPackage == null)
                {
                    /// API package is not locally available.
                    widgetPackage.Dispose();
                    // The widget package was already opened, and the proxied session never takes
                    // ownership of packages, so it is disposed here before falling back.
                    return CreateProxiedHostingSession(hostingSession);
                }

                try
                {
                    // Awaited inside the try so that failures from asynchronous registration are
                    // caught as well as synchronous ones.
                    return await CreateLocalHostingSessionAsync(hostingSession, widgetPackage, apiPackage, _apiPackageContentsCache);
                }
                catch (Exception e)
                {
                    /// Something is wrong with the package file.
                    Logger.Error($"Failed creating local hosting session for \"{_widgetId}\".", e);
                    // Neither package is passed to the proxied fallback, so both are released here
                    // to avoid leaving them open.
                    widgetPackage.Dispose();
                    apiPackage.Dispose();
                    /// Forward request to server as fallback.
                    return CreateProxiedHostingSession(hostingSession);
                }
            }

            private IWebAppContentHostingSession CreateProxiedHostingSession(IWebHostingSession hostingSession)
            {
                // The proxy sub-path is "{inAppId}/{widgetId}", which matches the URI layout of
                // the local session, so callers see the same relative URIs either way.
                return new ProxiedWebAppContentHostingSession(_backendSession, _productKeyProvider, _deviceInfoProvider, hostingSession, $"{_inAppId}/{_widgetId}");
            }

            private async Task<IWebAppContentHostingSession> CreateLocalHostingSessionAsync(IWebHostingSession hostingSession, IWebAppPackage widgetPackage, IWebAppPackage apiPackage, VelreRa.Caching.SingleValueCache<LocalWebAppApiPackageContents> apiPackageContentsCache)
            {
                // Handlers are registered by RegisterAsync, not by the constructor. An exception
                // from it reaches the catch in AttachToHostingSessionAsync.
                var widgetContentHostingSession = new LocalWebAppContentHostingSession(hostingSession, _inAppId, _widgetId);
                await widgetContentHostingSession.RegisterAsync(widgetPackage, apiPackage, apiPackageContentsCache);
                return widgetContentHostingSession;
            }
        }

        private partial class LocalWebAppContentHostingSession : IWebAppContentHostingSession
        {
            private readonly IWebHostingSession _hostingSession;
            private readonly string _inAppId;
            private readonly string _widgetId;
            private IWebAppPackage _widgetPackage;
            private IWebAppPackage _apiPackage;
            /// <summary>
            /// Has no value from the constructor, so Dispose treats null as "no API routes to
            /// remove".
            /// </summary>
            private WebPath[] _apiFilePaths;

            public LocalWebAppContentHostingSession(IWebHostingSession hostingSession, string inAppId, string widgetId)
            {
                _hostingSession = hostingSession;
                _inAppId = inAppId;
                _widgetId = widgetId;
            }

            /// <summary>
            /// The widget handler is registered before the API handlers are awaited. If the API
            /// step throws, the caller disposes both packages, and the widget route registered here
            /// is removed before the exception is passed on.
            /// </summary>
            public async Task RegisterAsync(IWebAppPackage widgetPackage, IWebAppPackage apiPackage, VelreRa.Caching.SingleValueCache<LocalWebAppApiPackageContents> apiPackageContentsCache)
            {
                RegisterWidgetRequestHandler(widgetPackage);
                try
                {
                    await RegisterApiRequestHandlersAsync(apiPackage, apiPackageContentsCache);
                }
                catch
                {
                    // Uses the same method and path as RegisterWidgetRequestHandler, so the
                    // hosting session does not keep a route whose package the caller is about to
                    // dispose.
                    _hostingSession.UnregisterHandlers("*", WebPath.FromPathSegments(PATH_APPS, PATH_APPS_CONTENT, _inAppId));
                    throw;
                }
            }

            private void RegisterWidgetRequestHandler(IWebAppPackage widgetPackage)
            {
                // Stored so that Dispose can release the package once the session ends.
                _widgetPackage = widgetPackage;

                // The route covers the whole in-app id and its sub-paths. ComposeUri then adds the
                // widget id, so files are requested as apps/content/{inAppId}/{widgetId}/... and
                // fall inside this route.
                _hostingSession.RegisterHandler("*", WebPath.FromPathSegments(PATH_APPS, PATH_APPS_CONTENT, _inAppId), WebDynamicRouteType.ExactAndSubPaths,
                                                new ZipFolderWebRequestHandler(widgetPackage.GetStreamAsync, false));
            }

            private IWebRequestHandler GetApiPackageRequestHandler(ZipFolderWebRequestHandler apiPackageRequestHandler, WebPath apiFilePath)
            {
                // Only the last path segment is compared, ignoring case. An empty path gives null,
                // which is not equal, so the shared handler is returned.
                if (!string.Equals(apiFilePath.LastOrDefault(), "legacy-edge-polyfill.js", StringComparison.OrdinalIgnoreCase))
                {
                    return apiPackageRequestHandler;
                }

                // Only the legacy Edge polyfill gets a wrapper that checks the User-Agent. Every
                // other API file is served by the shared handler.
                return new LocalWebAppApiUserAgentSpecificRequestHandler(apiPackageRequestHandler, " edge/");
            }

            public Uri ComposeUri(Uri relativeUri)
            {
                // Example: with inAppId "a1", widgetId "w2" and relative "main.js", this yields
                // "apps/content/a1/w2/main.js".
                var effectiveRelativeUri = new Uri($"{PATH_APPS}/{PATH_APPS_CONTENT}/{_inAppId}/{_widgetId}/{relativeUri}", UriKind.Relative);
                return _hostingSession.ComposeUri(effectiveRelativeUri);
            }

            public void Dispose()
            {
                _hostingSession.UnregisterHandlers("*", WebPath.FromPathSegments(PATH_APPS, PATH_APPS_CONTENT, _inAppId));

                // Skipped when the API file paths were never assigned, leaving only the widget
                // route to remove.
                if (_apiFilePaths != null)
                {
                    foreach (var apiFilePath in _apiFilePaths)
                    {
                        _hostingSession.UnregisterHandlers("*", apiFilePath);
                    }
                }

                // Null-conditional because either package field may never have been set.
                _widgetPackage?.Dispose();
                _apiPackage?.Dispose();
            }
        }

        private class LocalWebAppApiUserAgentSpecificRequestHandler : IWebRequestHandlerWithAttachEvents
        {
            private readonly ZipFolderWebRequestHandler _innerRequestHandler;
            private readonly string _requiredUserAgentPart;

            public LocalWebAppApiUserAgentSpecificRequestHandler(ZipFolderWebRequestHandler innerRequestHandler, string requiredUserAgentPart)
            {
                _innerRequestHandler = innerRequestHandler;
                _requiredUserAgentPart = requiredUserAgentPart;
            }

            public void OnAttached()
            {
                // Forwards attach and detach so the wrapped zip handler gets the same lifecycle as
                // if it were registered directly.
                _innerRequestHandler.OnAttached();
            }

            public void OnDetached()
            {
                _innerRequestHandler.OnDetached();
            }

            public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
            {
                // Only the first User-Agent value is checked, using a case-insensitive substring
                // search. Example: "Mozilla/5.0 ... Edge/18.17763" contains " edge/" and gets the
                // real file. A UA with "Edg/" but no " Edge/" does not match.
                if (request.Headers.TryGetFirstValue("User-Agent", out var userAgentString)
                 && userAgentString.IndexOf(_requiredUserAgentPart, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return await _innerRequestHandler.HandleAsync(request, relevantPath);
                }
                else
                {
                    // A failed match, or a missing header, still gets a success response with a
                    // zero-byte text/javascript body, so a page that references the polyfill loads
                    // it without an error.
                    return WebResponse.CreateSuccess(new BinaryWebResponseContent(Array.Empty<byte>(), new VelreRa.Storage.ContentType("text/javascript")), false);
                }
            }
        }

        private class LocalWebAppApiPackageContents
        {
            public string Hash { get; }
            public WebPath[] FilePaths { get; }

            public LocalWebAppApiPackageContents(string hash, string[] filenames)
            {
                Hash = hash;
                // Each filename becomes a WebPath through FromRelativePath, with order kept. A
                // null array makes Select throw ArgumentNullException.
                FilePaths = filenames.Select(WebPath.FromRelativePath).ToArray();
            }
        }
    }
}
