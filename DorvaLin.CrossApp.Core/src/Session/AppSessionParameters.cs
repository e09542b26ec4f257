/*
 * Immutable bundle of the inputs an AppSession needs: an id, a temporary flag and four
 * collaborators. The factory builds one per Create call, so all session inputs travel as a single
 * constructor argument.
 */
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Session
{
    internal class AppSessionParameters
    {
        public string Id { get; }
        public bool Temporary { get; }
        public ISessionEndpoint Endpoint { get; }
        public ISessionAuthentication Authentication { get; }
        public ISessionSecurity Security { get; }
        public ISessionStorage Storage { get; }

        /// <summary>
        /// Each argument is stored exactly as passed, without validation, so null ids or
        /// collaborators reach the session unchanged. The getter-only properties cannot be
        /// reassigned after construction.
        /// </summary>
        public AppSessionParameters(string id, bool temporary, ISessionEndpoint endpoint, ISessionAuthentication authentication, ISessionSecurity security, ISessionStorage storage)
        {
            Id = id;
            Temporary = temporary;
            Endpoint = endpoint;
            Authentication = authentication;
            Security = security;
            Storage = storage;
        }
    }
}
