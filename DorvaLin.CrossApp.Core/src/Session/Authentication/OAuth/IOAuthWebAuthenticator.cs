/*
 * AuthenticateAsync takes an authorization URI and resolves to a code and session id. Separate
 * methods accept a callback's session id and code, or an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    public interface IOAuthWebAuthenticator
    {
        Task<(string code, string sessionId)> AuthenticateAsync(Uri authUri, CancellationToken cancellationToken = default);

        void HandleAuthenticationCallback(string sessionId, string code);

        void HandleAuthenticationCallbackException(Exception exception);
    }
}
