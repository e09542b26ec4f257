/*
 * Reauthentication outcomes: reauthenticate, reauthenticate with a possible user change, or
 * logout.
 */
namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public enum SessionReauthenticationResultType
    {
        Reauthenticate = 0,

        ReauthenticateWithPotentialUserChange = 1,

        Logout = 2
    }
}
