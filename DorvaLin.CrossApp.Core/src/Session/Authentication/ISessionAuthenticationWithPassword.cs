/*
 * Authentication variant that also provides a server password verifier.
 */
using DorvaLin.Core.Base.Session;

namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public interface ISessionAuthenticationWithPassword : ISessionAuthentication
    {
        ISessionServerPasswordVerifier ServerPasswordVerifier { get; }
    }
}
