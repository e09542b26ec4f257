/*
 * Builds a session by bundling the id, temporary flag and endpoint, authentication, security and
 * storage collaborators into one AppSessionParameters object, then constructing an AppSession from
 * it.
 */
using DorvaLin.Core.Base;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Session
{
    internal class AppSessionFactory : IAppSessionFactory
    {
        public IAppSession Create(string sessionId, bool temporary, ISessionEndpoint sessionEndpoint, ISessionAuthentication sessionAuthentication, ISessionSecurity sessionSecurity, ISessionStorage sessionStorage)
        {
            var sessionParameters = new AppSessionParameters(sessionId, temporary, sessionEndpoint, sessionAuthentication, sessionSecurity, sessionStorage);

            // The factory from IOC is invoked right away with the bundled parameters, and its
            // AppSession is returned as IAppSession.
            return IOC.ConstructFactory<AppSession, AppSessionParameters>()(sessionParameters);
        }
    }
}
