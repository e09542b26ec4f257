/*
 * Exposes the auth server's session management operations (list sessions, log off one session, log
 * off all sessions) on top of the shared REST backend base class. Each operation first checks the
 * server feature set, and throws NotSupportedOnBackendException before any request is built if the
 * session management endpoints are unavailable. Otherwise it passes a dedicated REST call object
 * to ExecuteCallAsync along with the caller's cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls.Auth;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity.Auth;

namespace LorleRix.Backend
{
    public class AuthBackend : RestBackend<IAuthBackend>, IAuthBackend
    {
        /// <summary>
        /// Directs every call that the base class executes for this backend to the auth server API.
        /// </summary>
        protected override RestApi RestApi => RestApi.AuthServer;

        private readonly IServerFeatureSet _serverFeatureSet;

        public AuthBackend(IBackendSession backendSession, IServerFeatureSet serverFeatureSet) : base(backendSession)
        {
            _serverFeatureSet = serverFeatureSet;
        }

        /// <summary>
        /// Builds a new instance over the same session and feature set, so the copy behaves
        /// identically.
        /// </summary>
        protected override IAuthBackend Clone()
        {
            return new AuthBackend(BackendSession, _serverFeatureSet);
        }

        public async Task<IReadOnlyList<AuthSessionInfo>> GetSessionsAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (!_serverFeatureSet.AuthServerSessionManagementEndpoints.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            return await ExecuteCallAsync(new AuthGetSessionsRestCall(), null, cancellationToken);
        }

        /// <summary>
        /// The session id is passed straight into the call object; no validation happens here.
        /// </summary>
        public async Task LogoffSessionAsync(string sessionId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (!_serverFeatureSet.AuthServerSessionManagementEndpoints.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            await ExecuteCallAsync(new AuthLogoffSessionRestCall(sessionId), null, cancellationToken);
        }

        public async Task LogoffAllSessionsAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (!_serverFeatureSet.AuthServerSessionManagementEndpoints.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            await ExecuteCallAsync(new AuthLogoffAllSessionsRestCall(), null, cancellationToken);
        }
    }
}
