/*
 * One authentication mechanism of a given type. It turns authentication data into an
 * ISessionAuthentication, reauthenticates from reauthentication data with a typed result, and
 * revokes; each call is cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public interface ISessionAuthenticator
    {
        SessionAuthenticationType AuthenticationType { get; }

        Task<ISessionAuthentication> AuthenticateAsync(ISessionAuthenticationData authenticationData, CancellationToken cancellationToken = default);

        Task<SessionReauthenticationResult> ReauthenticateAsync(ISessionReauthenticationData reauthenticationData, CancellationToken cancellationToken = default);

        Task RevokeAsync(ISessionReauthenticationData reauthenticationData, CancellationToken cancellationToken = default);
    }
}
