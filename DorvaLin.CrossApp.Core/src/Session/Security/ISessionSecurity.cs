/*
 * Session security with its type, a reconfiguration flag and serialization.
 */
namespace DorvaLin.CrossApp.Core.Session.Security
{
    public interface ISessionSecurity
    {
        SessionSecurityType Type { get; }

        bool NeedsReconfiguration { get; }

        SerializedSessionParameters Serialize();
    }
}
