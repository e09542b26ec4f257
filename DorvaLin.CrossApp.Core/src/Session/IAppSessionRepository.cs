/*
 * Creates a session from an endpoint, authentication and security, non-temporary by default, loads
 * one, and removes one; none of these calls takes a session id.
 */
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;

namespace DorvaLin.CrossApp.Core.Session
{
    public interface IAppSessionRepository
    {
        Task<IAppSession> CreateSessionAsync(ISessionEndpoint sessionEndpoint, ISessionAuthentication sessionAuthentication, ISessionSecurity sessionSecurity, bool temporary = false);

        Task<IAppSession> LoadSessionAsync();

        Task RemoveSessionAsync();
    }
}
