/*
 * Keeps the parts of the current session (app session, HTTP controller, server settings, storage
 * and owner) and exposes them through read-only properties. Setup fills these parts, issues a
 * fresh token and sets up the backend session, and SetOwner and SetStorage then replace single
 * parts. Reset clears every part, resets the backend, marks the previous token finished and raises
 * Finished. Most properties return null or a default while no session is set up.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Storage;
using LorleRix.Backend.Session;

namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// The one holder of the current session, through which ISession and IAppSessionConfigurator
    /// are read. Each Setup starts a new session token; Reset finishes it and raises Finished.
    /// </summary>
    internal class SessionHolder : ISessionHolder
    {
        private readonly IBackendSession _backendSession;
        private IInternalAppSession _appSession;
        private IAppHttpSessionController _appHttpSessionController;
        private ISessionStorage _sessionStorage;
        /// <summary>
        /// Callers holding this token see Finished become true after Reset. A later Setup creates a
        /// new token object, so an old token stays finished.
        /// </summary>
        private SessionToken _token;

        public event EventHandler Finished;

        public SessionHolder(IBackendSession backendSession)
        {
            _backendSession = backendSession;
        }

        public bool Temporary => _appSession?.Temporary ?? false;

        public ISessionToken Token => _token;

        public ISessionOwner Owner { get; private set; }

        public IServerSettings Settings { get; private set; }

        public ISettingStorage SettingStorage => _sessionStorage?.SettingStorage;

        public ICrossPlatformFolder DataFolder => _sessionStorage?.DataFolder;

        public ICrossPlatformFolder CacheFolder => _sessionStorage?.CacheFolder;

        public ISessionServerPasswordVerifier ServerPasswordVerifier => _appHttpSessionController?.ServerPasswordVerifier ?? NullServerPasswordVerifier.Default;

        /// <summary>
        /// Unlike the properties above, this property and StoreSecurityAsync read _appSession
        /// without a null check, so Setup must have run before they are used.
        /// </summary>
        public SessionSecurityType CurrentSecurityType => _appSession.Configurator.CurrentSecurityType;

        public Task StoreSecurityAsync(ISessionSecurity sessionSecurity)
        {
            return _appSession.Configurator.StoreSecurityAsync(sessionSecurity);
        }

        public void Setup(IInternalAppSession appSession, IAppHttpSessionController appHttpSessionController, IServerSettings serverSettings, ISessionStorage sessionStorage)
        {
            _appSession = appSession;
            _appHttpSessionController = appHttpSessionController;
            Settings = serverSettings;
            _sessionStorage = sessionStorage;
            _token = new SessionToken();

            // The backend's calls go through the session's HTTP and REST controller.
            _backendSession.Setup(appHttpSessionController, appHttpSessionController);
        }

        public void SetOwner(ISessionOwner sessionOwner)
        {
            Owner = sessionOwner;
        }

        public void SetStorage(ISessionStorage sessionStorage)
        {
            _sessionStorage = sessionStorage;
        }

        public void Reset()
        {
            // The token is copied to a local because the field is cleared below, but the old token
            // must still be marked finished.
            var token = _token;

            _appSession = null;
            _appHttpSessionController = null;
            Settings = null;
            _sessionStorage = null;
            Owner = null;
            _token = null;
            _backendSession.Reset();

            // Finished is raised only when a token existed, and only after all state is cleared,
            // so handlers see an empty holder and a second Reset raises nothing.
            if (token != null)
            {
                token.Finished = true;
                Finished?.Invoke(this, EventArgs.Empty);
            }
        }

        private class SessionToken : ISessionToken
        {
            public bool Finished { get; set; }
        }
    }
}
