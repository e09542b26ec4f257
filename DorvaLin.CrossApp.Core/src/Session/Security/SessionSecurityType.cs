/*
 * Security kinds: None 0, ServerPassword 1, Pin 2, Biometrics 3.
 */
namespace DorvaLin.CrossApp.Core.Session.Security
{
    public enum SessionSecurityType
    {
        None = 0,
        ServerPassword = 1,
        Pin = 2,
        Biometrics = 3
    }
}
