/*
 * Pins settings calls to one scope, chosen at construction, by forwarding each base hook to the
 * matching scope-specific call on the injected IInAppSettings. It is the object handed out for
 * explicit user or global scope requests.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.InApp.Settings;

namespace DorvaLin.Core.Framework.WebApp.Settings
{
    internal class WebAppScopedInAppSettings : WebAppInAppSettingsBase
    {
        /// <summary>
        /// Same for the object's lifetime; a different scope needs a new instance.
        /// </summary>
        private readonly InAppSettingScope _scope;

        public WebAppScopedInAppSettings(IInAppSettings inAppSettings, InAppSettingScope scope) : base(inAppSettings)
        {
            _scope = scope;
        }

        protected override Task<object> GetValueAsync(string settingName)
        {
            return InAppSettings.GetValueForScopeAsync<object>(settingName, _scope);
        }

        protected override Task<IInAppSettingValueContainer> GetAllValuesAsync()
        {
            return InAppSettings.GetAllValuesForScopeAsync(_scope);
        }

        protected override Task SetValueAsync(string settingName, object value)
        {
            return InAppSettings.SetValueForScopeAsync<object>(settingName, _scope, value);
        }

        protected override async Task SetMultipleValuesAsync(Action<IInAppSettingValueConfigurator> configurator, bool overwrite)
        {
            // The overwrite flag chosen in SetAllAsync passes through unchanged, together with the
            // pinned scope.
            await InAppSettings.SetMultipleValuesForScopeAsync(configurator, _scope, overwrite);
        }

        protected override Task DeleteValueAsync(string settingName)
        {
            return InAppSettings.DeleteValueForScopeAsync(settingName, _scope);
        }
    }
}
