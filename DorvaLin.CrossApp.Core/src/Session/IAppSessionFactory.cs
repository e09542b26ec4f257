/*
 * Builds an IAppSession from its id, temporary flag, endpoint, authentication, security and
 * storage, the same parts IAppSessionParameterStorage keeps per session id.
 */
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Session
{
    public interface IAppSessionFactory
    {
        IAppSession Create(string sessionId, bool temporary, ISessionEndpoint sessionEndpoint, ISessionAuthentication sessionAuthentication, ISessionSecurity sessionSecurity, ISessionStorage sessionStorage);
    }
}
