/*
 * Authentication kinds: Basic is 0, OAuth is 1.
 */
namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public enum SessionAuthenticationType
    {
        Basic = 0,
        OAuth = 1
    }
}
