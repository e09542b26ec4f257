using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    /// <summary>
    /// A router specific for dynamic routes.
    /// </summary>
    /// <seealso cref="WebServerRouterBase" />
    /// <seealso cref="IWebServerDynamicRouter" />
    /// <remarks>
    /// This type is not thread-safe. When calling one of the publicly declared member functions, access must be exclusive.
    /// </remarks>
    internal class WebServerDynamicRouter : WebServerRouterBase, IWebServerDynamicRouter
    {
        /// <summary>
        /// Interface for dynamic content routes.
        /// </summary>
        private interface IWebContentDynamicRoute
        {
            /// <summary>
            /// Gets the relative route path.
            /// </summary>
            WebPath RoutePath { get; }

            /// <summary>
            /// Gets the request handler for requests to the registered path.
            /// </summary>
            IWebRequestHandler RequestHandler { get; }

            /// <summary>
            /// Gets the type of the route.
            /// </summary>
            WebDynamicRouteType RouteType { get; }

            /// <summary>
            /// Determines whether the route handles the specified path.
            /// </summary>
            /// <param name="path">The path.</param>
            bool HandlesPath(WebPath path);

            /// <summary>
            /// Handles a request asynchronously.
            /// </summary>
            /// <param name="request">The request.</param>
            /// <param name="path">The path.</param>
            Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath path);
        }

        /// <summary>
        /// A comparer used to sort dynamic content routes by prioriy.
        /// </summary>
        /// <seealso cref="System.Collections.Generic.IComparer{IWebContentDynamicRoute}" />
        private class WebContentDynamicRoutePriorityComparer : Comparer<IWebContentDynamicRoute>
        {
            /// <summary>
            /// Compares the left against the right operand.
            /// </summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            public override int Compare(IWebContentDynamicRoute left, IWebContentDynamicRoute right)
            {
                // Ordering has two keys. The route type decides first (Global, then ExactPath,
                // then ExactAndSubPaths, then any other value), and within one type the longer
                // route path wins. A null route is given type order 3 and is treated as having
                // length int.MaxValue.
                var comparer = Comparer<int>.Default;

                // Check if the two routes differ in route type
                var compareFlagOrder = comparer.Compare(GetFlagOrder(left?.RouteType), GetFlagOrder(right?.RouteType));
                // Any difference in route type decides the order by itself, whatever the path
                // lengths. A Global route therefore always sorts before an ExactPath route, even
                // when its path is shorter.
                if (compareFlagOrder != 0)
                {
                    // The two variables have not not the same value
                    // Use this value
                    return compareFlagOrder;
                }

                // The two routes have the same route type
                // Compare the length of the route
                return -Comparer<int>.Default.Compare(left?.RoutePath.Length ?? int.MaxValue, right?.RoutePath.Length ?? int.MaxValue);
            }

            /// <summary>
            /// Obtains the flag order.
            /// </summary>
            /// <param name="routeType">The route type for which to obtain the flag order.</param>
            /// <returns></returns>
            private int GetFlagOrder(WebDynamicRouteType? routeType)
            {
                // The numbers only decide sort position, and lower sorts first. Changing them
                // changes which route wins when several routes match the same path.
                switch (routeType)
                {
                    case WebDynamicRouteType.ExactPath:
                        return 1;

                    case WebDynamicRouteType.ExactAndSubPaths:
                        return 2;

                    // Global routes sort first, so a matching suffix route is chosen ahead of any
                    // exact or prefix route.
                    case WebDynamicRouteType.Global:
                        return 0;

                    // A null route type and any enum value not listed here sort last.
                    default:
                        return 3;
                }
            }
        }

        /// <summary>
        /// A dynamic route for exact and optionally sub paths.
        /// </summary>
        /// <seealso cref="IWebContentDynamicRoute" />
        private class WebContentDynamicPathRoute : IWebContentDynamicRoute
        {
            /// <summary>
            /// Gets the relative route path.
            /// </summary>
            public WebPath RoutePath { get; }

            /// <summary>
            /// Gets the request handler for requests to the registered path.
            /// </summary>
            public IWebRequestHandler RequestHandler { get; }

            /// <summary>
            /// Gets the type of the route.
            /// </summary>
            public WebDynamicRouteType RouteType { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="WebContentDynamicPathRoute"/> class.
            /// </summary>
            /// <param name="routePath">The path.</param>
            /// <param name="requestHandler">The request handler.</param>
            /// <param name="routeType">Type of the route.</param>
            public WebContentDynamicPathRoute(WebPath routePath, IWebRequestHandler requestHandler, WebDynamicRouteType routeType)
            {
                this.RoutePath = routePath;
                this.RequestHandler = requestHandler;
                this.RouteType = routeType;
            }

            /// <summary>
            /// Determines whether the route handles the specified path.
            /// </summary>
            /// <param name="path">The path.</param>
            public bool HandlesPath(WebPath path)
            {
                // A path route matches only as ExactPath or ExactAndSubPaths. Any other type never
                // matches, so such a route is kept but is never selected.
                switch (this.RouteType)
                {
                    case WebDynamicRouteType.ExactPath:
                        return this.RoutePath.Equals(path);

                    case WebDynamicRouteType.ExactAndSubPaths:
                        // The route's own path matches here too, not only its sub paths. For a
                        // route "a/b", both "a/b" and "a/b/c" match.
                        return this.RoutePath.IsEqualOrParentPath(path);

                    default:
                        return false;
                }
            }

            /// <summary>
            /// Handles a request asynchronously.
            /// </summary>
            /// <param name="request">The request.</param>
            /// <param name="path">The path.</param>
            public async Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath path)
            {
                // Only a relative path is passed to the current handler
                // Skip the segments already consumed when routing
                var relativePath = path.SkipSegmentsAndClone(this.RoutePath.Length);

                // Process the request using the request handler
                return await this.RequestHandler.HandleAsync(request, relativePath);
            }
        }

        /// <summary>
        /// A dynamic route for a global route.
        /// </summary>
        /// <seealso cref="IWebContentDynamicRoute" />
        private class WebContentDynamicGlobalRoute : IWebContentDynamicRoute
        {
            /// <summary>
            /// Gets the relative route path.
            /// </summary>
            public WebPath RoutePath { get; }

            /// <summary>
            /// Gets the request handler for requests to the registered path.
            /// </summary>
            public IWebRequestHandler RequestHandler { get; }

            /// <summary>
            /// Gets the type of the route.
            /// </summary>
            public WebDynamicRouteType RouteType => WebDynamicRouteType.Global;

            /// <summary>
            /// Initializes a new instance of the <see cref="WebContentDynamicGlobalRoute"/> class.
            /// </summary>
            /// <param name="routePath">The path.</param>
            /// <param name="requestHandler">The request handler.</param>
            public WebContentDynamicGlobalRoute(WebPath routePath, IWebRequestHandler requestHandler)
            {
                this.RoutePath = routePath;
                this.RequestHandler = requestHandler;
            }

            /// <summary>
            /// Determines whether the route handles the specified path.
            /// </summary>
            /// <param name="path">The path.</param>
            public bool HandlesPath(WebPath path)
            {
                // An empty global route path would match every request through the suffix
                // comparison below, so it is rejected here instead. The length check also keeps
                // the Skip count from going negative.
                if (this.RoutePath.Length == 0 || path.Length < this.RoutePath.Length)
                {
                    // The route path has length 0 or the path given is shorter than the route
                    // -> the path cannot be covered
                    return false;
                }

                // Determine whether the route path is at the end of the path
                return path.Skip(path.Length - this.RoutePath.Length).SequenceEqual(this.RoutePath, StringComparer.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Handles a request asynchronously.
            /// </summary>
            /// <param name="request">The request.</param>
            /// <param name="path">The path.</param>
            public async Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath path)
            {
                // Use the route path for handling
                return await this.RequestHandler.HandleAsync(request, this.RoutePath);
            }
        }

        /// <summary>
        /// Comparer for dynamic content routes.
        /// </summary>
        private readonly WebContentDynamicRoutePriorityComparer _mappingComparer = new WebContentDynamicRoutePriorityComparer();

        /// <summary>
        /// Registered dynamic routes for a request method.
        /// </summary>
        private readonly Dictionary<string, List<IWebContentDynamicRoute>> _routesByMethod = new Dictionary<string, List<IWebContentDynamicRoute>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServerDynamicRouter"/> class.
        /// </summary>
        /// <param name="baseUri">The base URI.</param>
        public WebServerDynamicRouter(Uri baseUri)
            : base(baseUri)
        {
        }

        /// <summary>
        /// Registers a handler for a route.
        /// </summary>
        /// <param name="method">The HTTP method, using <c>*</c> for all methods, or <c>null</c> for all other methods.</param>
        /// <param name="path">The relative path of the route.</param>
        /// <param name="requestHandler">The request handler that handles requests to the route.</param>
        /// <param name="routeType">The route.</param>
        public void RegisterHandler(string method, WebPath path, IWebRequestHandler requestHandler, WebDynamicRouteType routeType)
        {
            // A null method throws ArgumentNullException here, because Dictionary does not accept
            // null keys. Method names match case-insensitively, so "get" and "GET" share one list.
            if (!this._routesByMethod.TryGetValue(method, out List<IWebContentDynamicRoute> routes))
            {
                // Create a new collection of routes for the method
                routes = new List<IWebContentDynamicRoute>();
                this._routesByMethod[method] = routes;
            }

            // Global routes match a trailing suffix of the path. Every other type becomes a path
            // route, including values that path routes never match.
            IWebContentDynamicRoute route;

            switch (routeType)
            {
                case WebDynamicRouteType.Global:
                    route = new WebContentDynamicGlobalRoute(path, requestHandler);
                    break;

                default:
                    route = new WebContentDynamicPathRoute(path, requestHandler, routeType);
                    break;
            }

            // Duplicate registrations are allowed, and a route is appended without any check. The
            // order of the list does not matter, because routes are sorted again on every request.
            routes.Add(route);

            // Attach the request handler to the router
            this.AttachHandler(requestHandler);
        }

        /// <summary>
        /// Unregisters handlers for the given method and path.
        /// </summary>
        /// <param name="method">The HTTP method, using <c>*</c> for all methods, or <c>null</c> for all other methods.</param>
        /// <param name="path">The relative path of the route.</param>
        public void UnregisterHandlers(string method, WebPath path)
        {
            // A null method throws here as well. An unknown method is a silent no-op.
            if (!this._routesByMethod.TryGetValue(method, out List<IWebContentDynamicRoute> routes))
            {
                // Method is not handled by the router
                // -> there are no handlers
                return;
            }

            // Query and remove all handlers for the given path
            // The copy done by ToArray() is required here to remove from a collection which is currently queried
            foreach (var route in routes.Where(route => route.RoutePath.Equals(path)).ToArray())
            {
                // Remove the resource from the collection
                // The handler is only detached if the route was actually removed
                if (routes.Remove(route))
                {
                    // Remove the handler from the router:
                    this.DetachHandler(route.RequestHandler);
                }
            }
        }

        /// <summary>
        /// Attaches the request handler if it supports attaching and detaching resources.
        /// </summary>
        /// <param name="requestHandler">The request handler.</param>
        private void AttachHandler(IWebRequestHandler requestHandler)
        {
            // A handler registered for several routes gets one OnAttached call per registration.
            // It is detached once per removed route, so the calls stay balanced.
            if (requestHandler is IWebRequestHandlerWithAttachEvents requestHandlerWithAttachEvents)
            {
                requestHandlerWithAttachEvents.OnAttached();
            }
        }

        /// <summary>
        /// Detaches the request handler if it supports attaching and detaching resources.
        /// </summary>
        /// <param name="requestHandler">The request handler.</param>
        private void DetachHandler(IWebRequestHandler requestHandler)
        {
            if (requestHandler is IWebRequestHandlerWithAttachEvents requestHandlerWithAttachEvents)
            {
                requestHandlerWithAttachEvents.OnDetached();
            }
        }

        /// <summary>
        /// Handles a request asynchronously, in order of mapping priority.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="relevantPath">The relevant path to handle.</param>
        public override async Task<IWebResponse> HandleRequestAsync(IWebRequest request, WebPath relevantPath)
        {
            // The method gathers all routes that can handle the method given
            // The choose the first that can handle the request
            var route = GetRoutesForMethod(request.Method).FirstOrDefault(candidate => candidate.HandlesPath(relevantPath));
            // When no route matches, the answer is 404. This applies also when no routes are
            // registered for the method or for "*".
            if (route == null)
            {
                return WebResponse.CreateNotFound();
            }

            // The full relevant path is passed on. Each route decides itself how much of the path
            // to strip.
            return await route.HandleRequestAsync(request, relevantPath);
        }

        /// <summary>
        /// Gets all routes, ordered by mapping priority, that handle requests to the method given. Also gets all routes that are independent of the HTTP method.
        /// </summary>
        /// <param name="method">The method.</param>
        private IEnumerable<IWebContentDynamicRoute> GetRoutesForMethod(string method)
        {
            // Gather all routes which can be used to serve the request
            var applicableRoutes = Enumerable.Empty<IWebContentDynamicRoute>();

            // Use the routes registered for requests to the method given
            if (this._routesByMethod.TryGetValue(method, out List<IWebContentDynamicRoute> methodRoutes))
            {
                // Combined array with all potentially applicable routes registered for the given method
                applicableRoutes = applicableRoutes.Concat(methodRoutes);
            }

            // Use the routes registered for all requests
            if (this._routesByMethod.TryGetValue("*", out List<IWebContentDynamicRoute> statusRoutes))
            {
                // Combined array with all potentially applicable routes registered for all methods
                applicableRoutes = applicableRoutes.Concat(statusRoutes);
            }

            // Order all routes available by priority
            return applicableRoutes.OrderBy(route => route, this._mappingComparer);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Detach all registered request handlers
            foreach (var routeHandler in this._routesByMethod.Values.SelectMany(routes => routes).Select(route => route.RequestHandler))
            {
                // Detach is called once per route, not once per handler. This mirrors the single
                // attach per registration.
                this.DetachHandler(routeHandler);
            }

            // Remove all routes
            this._routesByMethod.Clear();
        }
    }
}
