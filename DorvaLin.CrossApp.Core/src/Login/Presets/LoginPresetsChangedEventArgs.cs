/*
 * Event data for PresetsChanged, naming the single preset source that was set or removed.
 */
namespace DorvaLin.CrossApp.Core.Login.Presets
{
    public class LoginPresetsChangedEventArgs
    {
        public LoginPresetSource ChangedPresetSource { get; }

        public LoginPresetsChangedEventArgs(LoginPresetSource changedPresetSource)
        {
            ChangedPresetSource = changedPresetSource;
        }
    }
}
