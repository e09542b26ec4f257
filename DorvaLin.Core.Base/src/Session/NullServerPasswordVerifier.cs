/*
 * Supplies a shared password verifier that reports no support and rejects every password. Its
 * private constructor makes Default the only instance.
 */
using DorvaLin.Core.Base.Setting.Server.Core;

namespace DorvaLin.Core.Base.Session
{
    [SettingIgnore]
    public class NullServerPasswordVerifier : ISessionServerPasswordVerifier
    {
        public static NullServerPasswordVerifier Default { get; } = new NullServerPasswordVerifier();

        private NullServerPasswordVerifier()
        { }

        public bool Supported => false;

        public bool Verify(string password)
        {
            return false;
        }
    }
}
