/*
 * Raises Changed when one named in-app setting changes. It subscribes to the settings in its
 * constructor and unsubscribes in Dispose, so every instance must be disposed to detach.
 */
using System;
using DorvaLin.Core.Framework.InApp.Settings;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;

namespace DorvaLin.Core.Framework.Scripting.Settings
{
    public class ScriptInAppSettingChangeListener : IScriptChangeListener
    {
        private readonly IInAppSettings _inAppSettings;
        private readonly string _settingName;

        public event EventHandler Changed;

        public ScriptInAppSettingChangeListener(IInAppSettings inAppSettings, string settingName)
        {
            _inAppSettings = inAppSettings;
            _settingName = settingName;

            inAppSettings.ValueChanged += OnSettingValueChanged;
        }

        private void OnSettingValueChanged(IInAppSettings sender, string settingName, InAppSettingScope scope)
        {
            // Names are matched ignoring case, so "Theme" matches "theme"; the setting scope is
            // ignored.
            if (string.Equals(_settingName, settingName, StringComparison.OrdinalIgnoreCase))
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            _inAppSettings.ValueChanged -= OnSettingValueChanged;
        }
    }
}
