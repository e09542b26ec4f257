/*
 * Authentication result exposing its type, the HTTP authentication to apply, serialized
 * parameters, and reauthentication data built for a session owner.
 */
using LorleRix.Backend.Http.Authentication;
using DorvaLin.Core.Base.Session;

namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public interface ISessionAuthentication
    {
        SessionAuthenticationType Type { get; }

        IHttpAuthentication HttpAuthentication { get; }

        SerializedSessionParameters Serialize();

        ISessionReauthenticationData CreateReauthenticationData(ISessionOwner owner);
    }
}
