/*
 * Read-only login credentials and server address. Port is nullable, so a missing port is distinct
 * from every number.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public interface ILoginInformation
    {
        string Username { get; }
        string Password { get; }
        string Server { get; }
        string Tenant { get; }
        int? Port { get; }
        bool Ssl { get; }
    }
}
