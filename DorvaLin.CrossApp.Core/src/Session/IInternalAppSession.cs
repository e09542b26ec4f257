/*
 * Internal session view adding its configurator and a synchronous Logout.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Session
{
    internal interface IInternalAppSession : IAppSession
    {
        IAppSessionConfigurator Configurator { get; }

        void Logout();
    }
}
