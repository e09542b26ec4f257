namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    /// <summary>
    /// What the user entered for one authentication type; each authenticator takes its own kind.
    /// </summary>
    public interface ISessionAuthenticationData
    {
    }
}
