/*
 * Declares an asynchronous check of an existing session security against its owner and a server
 * password verifier, yielding a SessionSecurityVerificationResult.
 */
namespace DorvaLin.CrossApp.Core.Session.Security.Verifier
{
    using DorvaLin.Core.Base.Session;
    using DorvaLin.CrossApp.Core.Session.Security;
    using System.Threading.Tasks;

    public interface ISessionSecurityVerifier
    {
        Task<SessionSecurityVerificationResult> VerifyAsync(
            ISessionOwner sessionOwner,
            ISessionSecurity sessionSecurity,
            ISessionServerPasswordVerifier serverPasswordVerifier);
    }
}
