/*
 * Verify checks a password; Supported tells whether verification is offered.
 */
namespace DorvaLin.Core.Base.Session
{
    public interface ISessionServerPasswordVerifier
    {
        bool Supported { get; }

        bool Verify(string password);
    }
}
