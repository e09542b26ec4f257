/*
 * Session with a temporary flag and an owner. InitializeAsync prepares it, VerifyAsync returns a
 * security verification result, FinishAsync ends it with a reason, and LogoutRequested signals
 * logout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.CrossApp.Core.Session.Security.Verifier;

namespace DorvaLin.CrossApp.Core.Session
{
    public interface IAppSession
    {
        bool Temporary { get; }

        ISessionOwner Owner { get; }

        event EventHandler LogoutRequested;

        Task InitializeAsync(CancellationToken cancellationToken = default);

        Task<SessionSecurityVerificationResult> VerifyAsync();

        Task FinishAsync(AppSessionFinishReason finishReason);
    }
}
