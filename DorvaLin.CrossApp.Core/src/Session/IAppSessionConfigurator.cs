/*
 * Reports the current security type and stores a new session security asynchronously.
 */
using DorvaLin.CrossApp.Core.Session.Security;

namespace DorvaLin.CrossApp.Core.Session
{
    public interface IAppSessionConfigurator
    {
        SessionSecurityType CurrentSecurityType { get; }

        System.Threading.Tasks.Task StoreSecurityAsync(ISessionSecurity sessionSecurity);
    }
}
