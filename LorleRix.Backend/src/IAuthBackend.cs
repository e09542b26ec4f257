/*
 * Declares the backend calls to list auth sessions and to log off one session by id or all
 * sessions, each asynchronous and cancelable.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity.Auth;

namespace LorleRix.Backend
{
    public interface IAuthBackend : IRestBackend<IAuthBackend>
    {
        Task<IReadOnlyList<AuthSessionInfo>> GetSessionsAsync(CancellationToken cancellationToken = default);

        Task LogoffSessionAsync(string sessionId, CancellationToken cancellationToken = default);

        Task LogoffAllSessionsAsync(CancellationToken cancellationToken = default);
    }
}
