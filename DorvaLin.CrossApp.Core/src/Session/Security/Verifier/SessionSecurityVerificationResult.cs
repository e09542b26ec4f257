/*
 * Outcome of VerifyAsync; Success is the zero value and therefore the default.
 */
namespace DorvaLin.CrossApp.Core.Session.Security.Verifier
{
    public enum SessionSecurityVerificationResult
    {
        Success,
        Logout
    }
}
