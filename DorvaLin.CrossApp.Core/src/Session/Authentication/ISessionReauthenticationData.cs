/*
 * Tenant, username and a remote-invalidation flag for reauthentication.
 */
namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public interface ISessionReauthenticationData
    {
        string Tenant { get; }

        string Username { get; }

        bool InvalidatedRemotely { get; }
    }
}
