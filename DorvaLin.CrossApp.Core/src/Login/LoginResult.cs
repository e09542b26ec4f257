/*
 * Immutable result of a login, holding the chosen session endpoint, authentication and security.
 * It also carries a flag marking the login as temporary, which is false unless the caller passes
 * true.
 */
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;

namespace DorvaLin.CrossApp.Core.Login
{
    public class LoginResult
    {
        public bool Temporary { get; }

        public ISessionEndpoint Endpoint { get; }
        public ISessionAuthentication Authentication { get; }
        public ISessionSecurity Security { get; }

        public LoginResult(ISessionEndpoint endpoint, ISessionAuthentication authentication,
            ISessionSecurity security, bool temporary = false)
        {
            Endpoint = endpoint;
            Authentication = authentication;
            Security = security;
            Temporary = temporary;
        }
    }
}
