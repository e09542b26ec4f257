/*
 * Holds a tenant and a username; the two-argument constructor turns null into an empty string,
 * while the parameterless one leaves both properties null.
 */
namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    public class OAuthSessionAuthenticationData : ISessionAuthenticationData
    {
        public string Tenant { get; }
        public string Username { get; }

        public OAuthSessionAuthenticationData(string tenant, string username)
        {
            Tenant = tenant ?? string.Empty;
            Username = username ?? string.Empty;
        }

        public OAuthSessionAuthenticationData()
        {
        }
    }
}
