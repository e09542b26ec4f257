/*
 * Describes the outcome of reauthenticating a session. Each outcome pairs an authentication with a
 * result type. The constructor is private, so instances come only from the three factory methods.
 * A logout result is the only one whose Authentication is null.
 */
namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public class SessionReauthenticationResult
    {
        public ISessionAuthentication Authentication { get; }
        public SessionReauthenticationResultType Type { get; }

        /// <summary>
        /// Plain reauthentication with the given authentication.
        /// </summary>
        public static SessionReauthenticationResult Create(ISessionAuthentication authentication)
        {
            return new SessionReauthenticationResult(authentication, SessionReauthenticationResultType.Reauthenticate);
        }

        /// <summary>
        /// Same as Create but marked ReauthenticateWithPotentialUserChange, so a consumer can tell
        /// the two cases apart by Type.
        /// </summary>
        public static SessionReauthenticationResult CreatePotentialUserChange(ISessionAuthentication authentication)
        {
            return new SessionReauthenticationResult(authentication, SessionReauthenticationResultType.ReauthenticateWithPotentialUserChange);
        }

        /// <summary>
        /// Carries no authentication, so Authentication is null and Type is Logout.
        /// </summary>
        public static SessionReauthenticationResult CreateLogout()
        {
            return new SessionReauthenticationResult(null, SessionReauthenticationResultType.Logout);
        }

        private SessionReauthenticationResult(ISessionAuthentication authentication, SessionReauthenticationResultType type)
        {
            Authentication = authentication;
            Type = type;
        }
    }
}
