/*
 * Builds authenticators for a session endpoint, either a read-only list or the single one for a
 * requested SessionAuthenticationType, both asynchronously with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Session.Endpoint;

namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public interface ISessionAuthenticatorFactory
    {
        Task<IReadOnlyList<ISessionAuthenticator>> CreateAsync(ISessionEndpoint sessionEndpoint, CancellationToken cancellationToken = default);

        Task<ISessionAuthenticator> CreateAsync(ISessionEndpoint sessionEndpoint, SessionAuthenticationType authenticationType, CancellationToken cancellationToken = default);
    }
}
