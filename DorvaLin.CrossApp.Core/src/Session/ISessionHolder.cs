using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// Holds the current session's objects. Setup fills it, and Reset clears it.
    /// </summary>
    internal interface ISessionHolder : ISession, IAppSessionConfigurator
    {
        void Setup(IInternalAppSession appSession, IAppHttpSessionController appHttpSessionController, IServerSettings serverSettings, ISessionStorage sessionStorage);

        /// <summary>
        /// Sets the session owner.
        /// </summary>
        void SetOwner(ISessionOwner sessionOwner);

        /// <summary>
        /// Sets a loaded session's storage, whose settings its verification reads before Setup.
        /// </summary>
        void SetStorage(ISessionStorage sessionStorage);

        void Reset();
    }
}
