/*
 * Holds one backend connection's state: the HTTP and REST session controllers, the sessions built
 * from them, and the session metadata. Setup clears everything through Reset and then stores new
 * controllers. The HTTP session is created lazily on first request and reused, and REST sessions
 * are built per RestApi on top of it and cached. After Reset, session requests fail until Setup is
 * called again.
 */
using System;
using System.Collections.Generic;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Session.Metadata;

namespace LorleRix.Backend.Session
{
    public class BackendSession : IBackendSession
    {
        /// <summary>
        /// Cache of REST sessions per API, filled by TryGetRestSession and emptied by Reset.
        /// </summary>
        private readonly Dictionary<RestApi, IRestSession> _restSessions = new Dictionary<RestApi, IRestSession>();
        private readonly BackendSessionMetadata _metadata = new BackendSessionMetadata();

        private readonly IHttpSessionFactory _httpSessionFactory;
        private readonly IRestSessionFactory _restSessionFactory;

        private IHttpSessionController _httpSessionController;
        private IRestSessionController _restSessionController;

        private IHttpSession _httpSession;

        /// <summary>
        /// Throws InvalidOperationException when no HTTP session exists and none can be created
        /// because no controller is set.
        /// </summary>
        public IHttpSession HttpSession => GetHttpSession();

        public IBackendSessionMetadata Metadata => _metadata;

        public BackendSession(IHttpSessionFactory httpSessionFactory, IRestSessionFactory restSessionFactory)
        {
            _httpSessionFactory = httpSessionFactory;
            _restSessionFactory = restSessionFactory;
        }

        public void Setup(IHttpSessionController httpSessionController, IRestSessionController restSessionController)
        {
            Reset();

            _httpSessionController = httpSessionController;
            _restSessionController = restSessionController;
        }

        private IHttpSession GetHttpSession()
        {
            if (!TryGetHttpSession(out var httpSession))
            {
                throw new InvalidOperationException("No HTTP session controller set.");
            }

            return httpSession;
        }

        /// <summary>
        /// Creates the HTTP session only once from the stored controller; later calls return the
        /// cached instance until Reset.
        /// </summary>
        public bool TryGetHttpSession(out IHttpSession httpSession)
        {
            if (_httpSession != null)
            {
                httpSession = _httpSession;
                return true;
            }

            var httpSessionController = _httpSessionController;
            if (httpSessionController != null)
            {
                _httpSession = _httpSessionFactory.Create(httpSessionController);
            }

            httpSession = _httpSession;
            return httpSession != null;
        }

        public bool TryGetRestSession(RestApi restApi, out IRestSession restSession)
        {
            restSession = null;

            var restSessionController = _restSessionController;
            if (restSessionController == null)
            {
                return false;
            }

            if (!_restSessions.TryGetValue(restApi, out restSession))
            {
                // An unsupported API or a missing HTTP session returns false without caching
                // anything, so the check runs again on the next call. A created session is cached
                // even if the factory returns null, and that cached null makes later calls return
                // false.
                if (!restSessionController.Supports(restApi) || !TryGetHttpSession(out var httpSession))
                {
                    return false;
                }

                restSession = _restSessionFactory.Create(restApi, restSessionController, httpSession);
                _restSessions[restApi] = restSession;
            }

            return restSession != null;
        }

        public void Reset()
        {
            _httpSessionController = null;
            _restSessionController = null;

            _httpSession = null;
            _restSessions.Clear();

            _metadata.Reset();
        }
    }
}
