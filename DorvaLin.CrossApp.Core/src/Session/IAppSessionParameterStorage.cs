/*
 * Per-session-id persistence for the parts of a session: endpoint, authentication, security,
 * storage and owner parameters. It also keeps the set of known session ids, temporary marks and
 * the last server, tenant and username. Every per-part get, store and remove call takes the
 * session id. Endpoint and owner calls are synchronous, while the authentication, security and
 * storage-removal calls are asynchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Owner;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Session
{
    internal interface IAppSessionParameterStorage
    {
        IReadOnlyCollection<string> AvailableSessionIds { get; }

        void StoreAvailableSessionId(string sessionId);

        /// <summary>
        /// Has no id parameter, so it acts on all stored ids at once.
        /// </summary>
        void RemoveAvailableSessionIds();

        void MarkTemporarySessionId(string sessionId);

        bool IsTemporarySessionId(string sessionId);

        ISessionEndpoint GetEndpoint(string sessionId);

        void StoreEndpoint(string sessionId, ISessionEndpoint sessionEndpoint);

        void RemoveEndpoint(string sessionId);

        Task<ISessionAuthentication> GetAuthenticationAsync(string sessionId);

        Task StoreAuthenticationAsync(string sessionId, ISessionAuthentication sessionAuthentication);

        Task RemoveAuthenticationAsync(string sessionId);

        Task<ISessionSecurity> GetSecurityAsync(string sessionId);

        Task StoreSecurityAsync(string sessionId, ISessionSecurity sessionSecurity);

        Task RemoveSecurityAsync(string sessionId);

        /// <summary>
        /// Storage has no store call; it is obtained by id and removed only asynchronously.
        /// </summary>
        ISessionStorage GetStorage(string sessionId);

        Task RemoveStorageAsync(string sessionId);

        SessionOwnerParameters GetOwnerParameters(string sessionId);

        void StoreOwnerParameters(string sessionId, SessionOwnerParameters sessionOwner);

        void RemoveOwnerParameters(string sessionId);

        void StoreLastSession(string serverAddress, string tenant, string username);

        (string ServerAddress, string Tenant, string Username) LoadLastSession();
    }
}
