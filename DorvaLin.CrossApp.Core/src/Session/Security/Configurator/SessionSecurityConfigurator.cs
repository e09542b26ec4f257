/*
 * Works out which ways of protecting a session the user may pick on this device, and sets up the
 * one they choose. The two GetAvailableTypesAsync overloads build that list. The endpoint overload
 * settles auto-login by opening a throwaway REST session, writing the server version into the
 * shared backend session metadata, and then checking the server feature set and the current user.
 * The owner overload settles it from the feature set and the owner's privileged operations alone.
 * The ConfigureAsync overloads show a modal setup page for the chosen type and return the security
 * it produces, or null when that type can't be set up.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using LorleRix.Backend;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Session.Security.Configurator
{
    public class SessionSecurityConfigurator : ISessionSecurityConfigurator
    {
        private static readonly ILogger Logger = LogManager.Get<SessionSecurityConfigurator>();

        private readonly IOnlineBackend _onlineBackend;
        private readonly IHttpSessionFactory _httpSessionFactory;
        private readonly IRestSessionFactory _restSessionFactory;
        private readonly IBiometricsService _biometricsService;
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IWindowManager _windowManager;
        private readonly IBackendSession _backendSession;
        private readonly IServerFeatureSet _serverFeatureSet;

        public SessionSecurityConfigurator(IOnlineBackend onlineBackend, IHttpSessionFactory httpSessionFactory,
            IRestSessionFactory restSessionFactory, IBiometricsService biometricsService,
            ICrossAppControlFactory crossAppControlFactory, ICrossControlFactory crossControlFactory,
            IWindowManager windowManager, IBackendSession backendSession, IServerFeatureSet serverFeatureSet)
        {
            _onlineBackend = onlineBackend;
            _httpSessionFactory = httpSessionFactory;
            _restSessionFactory = restSessionFactory;
            _biometricsService = biometricsService;
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _windowManager = windowManager;
            _backendSession = backendSession;
            _serverFeatureSet = serverFeatureSet;
        }

        public async Task<IReadOnlyCollection<SessionSecurityType>> GetAvailableTypesAsync(ISessionEndpoint endpoint,
            ISessionAuthentication authentication, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Pin is always offered and listed first. The list keeps the order Pin,
            // ServerPassword, Biometrics, None; for example, password authentication without
            // biometrics and with auto-login allowed gives [Pin, ServerPassword, None].
            var securityTypes = new List<SessionSecurityType>
            {
                SessionSecurityType.Pin
            };

            // Decided here by the authentication type alone; whether its verifier is Supported is
            // checked only later in ConfigureAsync.
            if (authentication is ISessionAuthenticationWithPassword)
            {
                securityTypes.Add(SessionSecurityType.ServerPassword);
            }

            if (await _biometricsService.IsAvailableAsync())
            {
                securityTypes.Add(SessionSecurityType.Biometrics);
            }

            // This makes network calls. Any failure other than cancellation yields false, so None
            // is left out, while cancellation propagates to the caller.
            if (await IsAutoLoginAvailableAsync(endpoint, authentication, cancellationToken))
            {
                securityTypes.Add(SessionSecurityType.None);
            }

            return securityTypes;
        }

        public async Task<IReadOnlyCollection<SessionSecurityType>> GetAvailableTypesAsync(ISessionOwner sessionOwner,
            ISessionServerPasswordVerifier serverPasswordVerifier,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var securityTypes = new List<SessionSecurityType>
            {
                SessionSecurityType.Pin
            };

            // A null verifier means no server password option.
            if (serverPasswordVerifier != null && serverPasswordVerifier.Supported)
            {
                securityTypes.Add(SessionSecurityType.ServerPassword);
            }

            if (await _biometricsService.IsAvailableAsync())
            {
                securityTypes.Add(SessionSecurityType.Biometrics);
            }

            // No security is allowed when the server doesn't have the auto-login privileged
            // operation, or when the owner holds the "ALLOWAUTOLOGIN" privilege.
            if (!_serverFeatureSet.AutoLoginPrivilegedOperation.IsAvailable ||
                sessionOwner.IsPrivilegedOperationAvailable("ALLOWAUTOLOGIN"))
            {
                securityTypes.Add(SessionSecurityType.None);
            }

            return securityTypes;
        }

        public async Task<ISessionSecurity> ConfigureAsync(SessionSecurityType securityType,
            ISessionAuthentication sessionAuthentication)
        {
            // Pin, ServerPassword and Biometrics each need a modal page that returns the
            // configured security. None needs no UI.
            switch (securityType)
            {
                case SessionSecurityType.Pin:
                    return await ShowPageAsync(new SessionSecurityPinConfiguratorPage(_crossAppControlFactory,
                        _crossControlFactory));

                case SessionSecurityType.ServerPassword:
                    var serverPasswordVerifier =
                        (sessionAuthentication as ISessionAuthenticationWithPassword)?.ServerPasswordVerifier;

                    if (serverPasswordVerifier != null && serverPasswordVerifier.Supported)
                    {
                        return await ShowPageAsync(new SessionSecurityPasswordConfiguratorPage(_crossAppControlFactory,
                            _crossControlFactory, serverPasswordVerifier));
                    }

                    // Null signals that nothing was configured. This happens when the
                    // authentication has no password verifier or its verifier isn't supported.
                    return null;

                case SessionSecurityType.Biometrics:
                    return await ShowPageAsync(new SessionSecurityBiometricsConfiguratorPage(_crossAppControlFactory,
                        _crossControlFactory, _biometricsService));

                case SessionSecurityType.None:
                    return new NoSessionSecurity();

                default:
                    // Unknown types also yield null rather than throwing.
                    return null;
            }
        }

        public async Task<ISessionSecurity> ConfigureAsync(SessionSecurityType securityType,
            ISessionServerPasswordVerifier serverPasswordVerifier)
        {
            if (securityType == SessionSecurityType.ServerPassword)
            {
                if (serverPasswordVerifier != null && serverPasswordVerifier.Supported)
                {
                    return await ShowPageAsync(new SessionSecurityPasswordConfiguratorPage(_crossAppControlFactory,
                        _crossControlFactory, serverPasswordVerifier));
                }

                return null;
            }

            // The null authentication is never read on this path: ServerPassword is handled above,
            // and the Pin, Biometrics and None cases don't use it.
            return await ConfigureAsync(securityType, (ISessionAuthentication)null);
        }

        private async Task<ISessionSecurity> ShowPageAsync(CrossAppControlPage<ISessionSecurity> page)
        {
            // The result is whatever value the page completes with when the modal closes.
            return await _windowManager.ShowModalPageAsync(page);
        }

        private async Task<bool> IsAutoLoginAvailableAsync(ISessionEndpoint endpoint,
            ISessionAuthentication authentication, CancellationToken cancellationToken)
        {
            try
            {
                // A fresh REST session is built for this check only, with the credentials and
                // trust settings supplied by the caller.
                var restSession = CreateRestSession(endpoint, authentication);

                // The server version is fetched and stored before the feature set is consulted,
                // and this order is kept in the code below.
                await InitializeServerVersionAsync(restSession, cancellationToken);

                // If the server lacks the auto-login privileged operation, auto-login is allowed
                // without loading the user.
                if (!_serverFeatureSet.AutoLoginPrivilegedOperation.IsAvailable)
                    return true;

                var currentUser = await LoadCurrentUserAsync(restSession, cancellationToken);
                // Otherwise the server-side user record decides.
                return currentUser.AllowAutoLogin;
            }
            catch (Exception ex)
            {
                // Cancellation must not be logged and turned into false, or a cancelled caller
                // would get a stale answer.
                if (ex is OperationCanceledException)
                    throw;

                // Cancellation can also arrive wrapped as an inner exception; it is unwrapped so
                // callers see a plain OperationCanceledException.
                if (ex.InnerException is OperationCanceledException)
                    throw ex.InnerException;

                Logger.Error("Loading current user failed", ex);
                return false;
            }
        }

        private IRestSession CreateRestSession(ISessionEndpoint endpoint, ISessionAuthentication authentication)
        {
            var httpEndpoint = new HttpEndpoint(endpoint.RestUri.Host, endpoint.RestUri.Port, endpoint.RestUri.Scheme,
                authentication.HttpAuthentication, endpoint.CustomServerTrust);

            var httpSession = _httpSessionFactory.Create(httpEndpoint);

            return _restSessionFactory.Create(RestApi.Mobile, endpoint.RestUri.AbsolutePath, httpSession);
        }

        private async Task InitializeServerVersionAsync(IRestSession restSession, CancellationToken cancellationToken)
        {
            var serverVersion = await _onlineBackend
                .InvokeOnSessionAsync(restSession, async backend => await backend
                    .GetServerVersionInformation(null, cancellationToken));

            // Side effect: this overwrites the server version held by the shared backend session,
            // which other users of that session read too.
            _backendSession.Metadata.ServerVersion = serverVersion;
        }

        private async Task<CurrentUserObject> LoadCurrentUserAsync(IRestSession restSession,
            CancellationToken cancellationToken)
        {
            // Loads the signed-in user's own record through the same temporary REST session, so it
            // uses the same credentials as the version call.
            return await _onlineBackend
                .InvokeOnSessionAsync(restSession,
                    async backend => await backend.GetUserSelf(null, cancellationToken));
        }
    }
}
