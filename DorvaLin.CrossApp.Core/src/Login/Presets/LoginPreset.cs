/*
 * Pairs login data with the source it came from; presets are stored keyed by that source.
 */
namespace DorvaLin.CrossApp.Core.Login.Presets
{
    public class LoginPreset
    {
        public LoginPresetSource Source { get; }

        public LoginData LoginData { get; }

        public LoginPreset(LoginPresetSource source, LoginData loginData)
        {
            Source = source;
            LoginData = loginData;
        }
    }
}
