/*
 * Builds the session authenticators for a session endpoint, passing its injected services on to
 * them. The list overload tries to create an OAuth authenticator first and adds it only if one
 * comes back. It then always appends a Basic authenticator, so the list has one or two entries and
 * OAuth, when present, comes first. The typed overload returns a single authenticator or null. An
 * OAuth authenticator exists only when the OAuth configuration reports itself available and the
 * auth server configuration lookup for the endpoint returns a value. That lookup is the only
 * awaited work, and it receives the caller's cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Backend.Http.Client;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Session.Authentication.Basic;
using DorvaLin.CrossApp.Core.Session.Authentication.OAuth;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.Core.Base.Backend.Http;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest;

namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    internal class SessionAuthenticatorFactory : ISessionAuthenticatorFactory
    {
        private readonly IOnlineBackend _onlineBackend;
        private readonly IRestSessionFactory _restSessionFactory;
        private readonly IHttpSessionFactory _httpSessionFactory;
        private readonly INativeHttpClientHandlerFactory _nativeHttpClientHandlerFactory;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IOAuthConfiguration _oAuthConfiguration;
        private readonly IOAuthWebAuthenticator _oAuthWebAuthenticator;
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IWindowManager _windowManager;

        public SessionAuthenticatorFactory(
            IOnlineBackend onlineBackend,
            IRestSessionFactory restSessionFactory,
            IHttpSessionFactory httpSessionFactory,
            INativeHttpClientHandlerFactory nativeHttpClientHandlerFactory,
            IHttpClientFactory httpClientFactory,
            IAppSpecificStrings appSpecificStrings,
            IOAuthConfiguration oAuthConfiguration,
            IOAuthWebAuthenticator oAuthWebAuthenticator,
            ICrossAppControlFactory crossAppControlFactory,
            ICrossControlFactory crossControlFactory,
            IWindowManager windowManager)
        {
            _onlineBackend = onlineBackend;
            _restSessionFactory = restSessionFactory;
            _httpSessionFactory = httpSessionFactory;
            _nativeHttpClientHandlerFactory = nativeHttpClientHandlerFactory;
            _httpClientFactory = httpClientFactory;
            _appSpecificStrings = appSpecificStrings;
            _oAuthConfiguration = oAuthConfiguration;
            _oAuthWebAuthenticator = oAuthWebAuthenticator;
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _windowManager = windowManager;
        }

        /// <summary>
        /// Example: with OAuth unavailable the result is [Basic]; with OAuth available and a server
        /// configuration found it is [OAuth, Basic].
        /// </summary>
        public async Task<IReadOnlyList<ISessionAuthenticator>> CreateAsync(ISessionEndpoint sessionEndpoint, CancellationToken cancellationToken = default(CancellationToken))
        {
            var authenticators = new List<ISessionAuthenticator>();

            var oAuthAuthenticator = await CreateOAuthAuthenticatorAsync(sessionEndpoint, cancellationToken);

            if (oAuthAuthenticator != null)
            {
                authenticators.Add(oAuthAuthenticator);
            }

            // Basic is added without any check, so the returned list is never empty.
            authenticators.Add(new BasicSessionAuthenticator(
                _onlineBackend,
                _restSessionFactory,
                _httpSessionFactory,
                sessionEndpoint,
                _crossAppControlFactory,
                _crossControlFactory,
                _windowManager,
                _appSpecificStrings
            ));

            return authenticators;
        }

        /// <summary>
        /// Callers must handle null, which comes back when OAuth cannot be set up or the type is
        /// neither Basic nor OAuth.
        /// </summary>
        public async Task<ISessionAuthenticator> CreateAsync(ISessionEndpoint sessionEndpoint, SessionAuthenticationType authenticationType, CancellationToken cancellationToken = default (CancellationToken))
        {
            switch (authenticationType)
            {
                case SessionAuthenticationType.Basic:

                    return new BasicSessionAuthenticator(
                        _onlineBackend,
                        _restSessionFactory,
                        _httpSessionFactory,
                        sessionEndpoint,
                        _crossAppControlFactory,
                        _crossControlFactory,
                        _windowManager,
                        _appSpecificStrings
                    );

                case SessionAuthenticationType.OAuth:

                    return await CreateOAuthAuthenticatorAsync(sessionEndpoint, cancellationToken);
            }

            // Reached only for an authenticationType value that no case above handles.
            return null;
        }

        /// <summary>
        /// Returns null in two cases: the configuration is not available, which skips any HTTP
        /// work, or the server configuration lookup returns null.
        /// </summary>
        private async Task<ISessionAuthenticator> CreateOAuthAuthenticatorAsync(ISessionEndpoint sessionEndpoint, CancellationToken cancellationToken)
        {
            if (!_oAuthConfiguration.Available)
            {
                return null;
            }

            var httpClientHandler = _nativeHttpClientHandlerFactory.Create();

            // The lookup client gets the endpoint's CustomServerTrust, so it applies the same
            // server trust setting as the session endpoint.
            httpClientHandler.CustomServerTrust = sessionEndpoint.CustomServerTrust;

            // The client is disposed once the lookup finishes; the new authenticator gets the
            // handler and client factories instead of this instance.
            using (var httpClient = _httpClientFactory.Create(httpClientHandler))
            {
                var authServerConfiguration = await OAuthSessionAuthenticator.GetAuthServerConfigurationAsync(_oAuthConfiguration, httpClient, sessionEndpoint, cancellationToken);

                if (authServerConfiguration == null)
                {
                    return null;
                }

                return new OAuthSessionAuthenticator(_appSpecificStrings, _oAuthConfiguration, _oAuthWebAuthenticator, _nativeHttpClientHandlerFactory, _httpClientFactory,
                    _crossAppControlFactory, _crossControlFactory, _windowManager, sessionEndpoint, authServerConfiguration);
            }
        }
    }
}
