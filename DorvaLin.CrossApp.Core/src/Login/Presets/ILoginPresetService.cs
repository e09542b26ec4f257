/*
 * Holds at most one LoginPreset per LoginPresetSource, registered from LoginData and removed by
 * source, and raises PresetsChanged with LoginPresetsChangedEventArgs.
 */
using System.Collections.Generic;

namespace DorvaLin.CrossApp.Core.Login.Presets
{
    public interface ILoginPresetService
    {
        IReadOnlyDictionary<LoginPresetSource, LoginPreset> Presets { get; }

        event System.EventHandler<LoginPresetsChangedEventArgs> PresetsChanged;

        void RegisterPreset(LoginPresetSource source, LoginData loginData, bool loginDataChanged);

        void UnregisterPreset(LoginPresetSource source);
    }
}
