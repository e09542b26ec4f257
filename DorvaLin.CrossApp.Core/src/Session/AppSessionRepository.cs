using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;

namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// Stores sessions through the session parameter storage: a new session gets an id, its
    /// endpoint, authentication and security are stored under it and the id goes to the front of
    /// the stored session list. Loading takes the first listed session; removing deletes the
    /// current session's parameters and storage and drops its id from the list.
    /// </summary>
    internal class AppSessionRepository : IAppSessionRepository
    {
        private static readonly ILogger Logger = LogManager.Get<AppSessionRepository>();

        private readonly IAppSessionParameterStorage _appSessionParameterStorage;
        private readonly IAppSessionFactory _appSessionFactory;
        private readonly ISessionHolder _sessionHolder;

        private string _currentSessionId;

        public AppSessionRepository(IAppSessionParameterStorage appSessionParameterStorage, IAppSessionFactory appSessionFactory, ISessionHolder sessionHolder)
        {
            _appSessionParameterStorage = appSessionParameterStorage;
            _appSessionFactory = appSessionFactory;
            _sessionHolder = sessionHolder;
        }

        public async Task<IAppSession> CreateSessionAsync(ISessionEndpoint sessionEndpoint, ISessionAuthentication sessionAuthentication, ISessionSecurity sessionSecurity, bool temporary = false)
        {
            var sessionId = AppSessionUtils.GenerateSessionId();

            _appSessionParameterStorage.StoreEndpoint(sessionId, sessionEndpoint);
            await _appSessionParameterStorage.StoreAuthenticationAsync(sessionId, sessionAuthentication);
            await _appSessionParameterStorage.StoreSecurityAsync(sessionId, sessionSecurity);

            if (temporary)
            {
                _appSessionParameterStorage.MarkTemporarySessionId(sessionId);
            }

            // The id is listed last, so a session appears in the list only once its parameters
            // are stored.
            _appSessionParameterStorage.StoreAvailableSessionId(sessionId);
            _currentSessionId = sessionId;

            return _appSessionFactory.Create(sessionId, temporary, sessionEndpoint, sessionAuthentication, sessionSecurity, _appSessionParameterStorage.GetStorage(sessionId));
        }

        public async Task<IAppSession> LoadSessionAsync()
        {
            var sessionId = _appSessionParameterStorage.AvailableSessionIds.FirstOrDefault();
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new NoAppSessionException("No stored app session.");
            }

            _currentSessionId = sessionId;

            // A temporary session lasts only while the app runs, unless it was switched away from
            // and marked to be kept.
            var temporary = _appSessionParameterStorage.IsTemporarySessionId(sessionId);
            if (temporary && !AppSession.GetAndUnsetSessionOption(sessionId, AppSessionOptions.KeepTemporarySession))
            {
                Logger.Info("Removing stored temporary app session.");
                await RemoveSessionAsync();
                throw new NoAppSessionException("Stored app session was temporary.");
            }

            var sessionEndpoint = _appSessionParameterStorage.GetEndpoint(sessionId);
            var sessionAuthentication = await _appSessionParameterStorage.GetAuthenticationAsync(sessionId);
            var sessionSecurity = await _appSessionParameterStorage.GetSecurityAsync(sessionId);

            if (sessionEndpoint == null || sessionAuthentication == null || sessionSecurity == null)
            {
                throw new InvalidOperationException($"Stored app session is incomplete (endpoint: {sessionEndpoint != null}, authentication: {sessionAuthentication != null}, security: {sessionSecurity != null}).");
            }

            // The session's verification (its failed PIN attempts and lockout, session settings) runs
            // before the session is attached, so the holder gets its storage now.
            var sessionStorage = _appSessionParameterStorage.GetStorage(sessionId);
            _sessionHolder.SetStorage(sessionStorage);
            return _appSessionFactory.Create(sessionId, temporary, sessionEndpoint, sessionAuthentication, sessionSecurity, sessionStorage);
        }

        public async Task RemoveSessionAsync()
        {
            var sessionId = _currentSessionId ?? _appSessionParameterStorage.AvailableSessionIds.FirstOrDefault();
            if (string.IsNullOrEmpty(sessionId))
            {
                return;
            }

            // The id leaves the list first, so a failure below never leaves a listed session
            // without its parameters.
            var remainingSessionIds = _appSessionParameterStorage.AvailableSessionIds.Where(id => id != sessionId).ToArray();
            _appSessionParameterStorage.RemoveAvailableSessionIds();
            foreach (var remainingSessionId in remainingSessionIds.Reverse())
            {
                _appSessionParameterStorage.StoreAvailableSessionId(remainingSessionId);
            }

            _appSessionParameterStorage.RemoveEndpoint(sessionId);
            await _appSessionParameterStorage.RemoveAuthenticationAsync(sessionId);
            await _appSessionParameterStorage.RemoveSecurityAsync(sessionId);
            _appSessionParameterStorage.RemoveOwnerParameters(sessionId);
            await _appSessionParameterStorage.RemoveStorageAsync(sessionId);

            AppSession.ClearSessionOptions(sessionId);
            _currentSessionId = null;
        }
    }
}
