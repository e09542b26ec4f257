/*
 * Holds at most one login preset per source in a dictionary and raises PresetsChanged when an
 * Activation or AppConfig preset is set or removed. The constructor seeds Default and Demo presets
 * from configuration when they are enabled, and raises no event. After that, only Activation and
 * AppConfig presets can be registered or removed. Calls for any other source return without
 * effect, so the configuration-based presets stay as seeded.
 */
using System;
using System.Collections.Generic;
using DorvaLin.CrossApp.Core.Configuration;

namespace DorvaLin.CrossApp.Core.Login.Presets
{
    class LoginPresetService : ILoginPresetService
    {
        public IReadOnlyDictionary<LoginPresetSource, LoginPreset> Presets => _presets;

        private readonly Dictionary<LoginPresetSource, LoginPreset> _presets = new Dictionary<LoginPresetSource, LoginPreset>();

        public LoginPresetService(ILoginConfiguration loginConfiguration)
        {
            if (loginConfiguration.DefaultServerEnabled)
            {
                SetPreset(new LoginPreset(LoginPresetSource.Default, loginConfiguration.DefaultServer));
            }

            if (loginConfiguration.DemoLoginEnabled)
            {
                SetPreset(new LoginPreset(LoginPresetSource.Demo, loginConfiguration.DemoLogin));
            }
        }

        public void RegisterPreset(LoginPresetSource source, LoginData loginData, bool loginDataChanged)
        {
            if (source != LoginPresetSource.Activation && source != LoginPresetSource.AppConfig)
            {
                return;
            }

            SetPreset(new LoginPreset(source, loginData));

            // The preset is stored even when loginDataChanged is false; the flag only decides
            // whether subscribers are notified.
            if (loginDataChanged)
            {
                OnPresetsChanged(source);
            }
        }

        public void UnregisterPreset(LoginPresetSource source)
        {
            if (source != LoginPresetSource.Activation && source != LoginPresetSource.AppConfig)
            {
                return;
            }

            // Removing a source with no stored preset is a no-op and raises no event.
            if (!_presets.Remove(source))
            {
                return;
            }

            OnPresetsChanged(source);
        }


        private void SetPreset(LoginPreset loginPreset)
        {
            // Indexer assignment replaces any existing preset for the same source, where Add would
            // throw on a duplicate key.
            _presets[loginPreset.Source] = loginPreset;
        }

        public event EventHandler<LoginPresetsChangedEventArgs> PresetsChanged;

        private void OnPresetsChanged(LoginPresetSource source)
        {
            PresetsChanged?.Invoke(this, new LoginPresetsChangedEventArgs(source));
        }
    }
}
