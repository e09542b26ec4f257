/*
 * Exposes one app's settings to web-app interop under the names get, getAll, set, setAll and
 * delete. Each public method adapts its arguments and delegates to an abstract hook, so subclasses
 * decide which settings store and scope the calls reach. This class handles result shaping, the
 * lookup-failure rule and the overwrite mode.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.InApp.Settings;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Settings
{
    internal abstract class WebAppInAppSettingsBase : IWebAppInAppSettings, IWebAppAutoInteropObject
    {
        protected IInAppSettings InAppSettings { get; }

        protected WebAppInAppSettingsBase(IInAppSettings inAppSettings)
        {
            InAppSettings = inAppSettings;
        }

        [WebAppInteropObjectMethod("get")]
        public async Task<object> GetAsync(string propertyName)
        {
            // Only a failed setting lookup is turned into null for the caller; any other exception
            // reaches the interop layer.
            try
            {
                return await GetValueAsync(propertyName);
            }
            catch (InvalidInAppSettingException)
            {
                return null;
            }
        }

        [WebAppInteropObjectMethod("getAll")]
        public async Task<IDictionary<string, object>> GetAllAsync()
        {
            // A fresh dictionary keyed by setting name, so the caller gets plain name/value pairs
            // rather than the container.
            var currentValues = new Dictionary<string, object>();
            var allValues = await GetAllValuesAsync();

            foreach (var settingName in allValues.SettingNames)
            {
                currentValues[settingName] = allValues.Get<object>(settingName);
            }

            return currentValues;
        }

        [WebAppInteropObjectMethod("set")]
        public async Task SetAsync(string propertyName, object value)
        {
            await SetValueAsync(propertyName, value);
        }

        [WebAppInteropObjectMethod("setAll")]
        public async Task SetAllAsync(IDictionary<string, object> values, string mode = null)
        {
            // Only the text "OVERWRITE", in any case, turns overwrite on; null or any other mode
            // passes false.
            var overwrite = mode != null && mode.Equals("OVERWRITE", StringComparison.OrdinalIgnoreCase);
            await SetMultipleValuesAsync(configurator =>
            {
                // This loop runs only when the hook's implementation invokes the callback, not at
                // the moment SetAllAsync is called.
                foreach (var pair in values)
                {
                    configurator.Set(pair.Key, pair.Value);
                }
            }, overwrite);
        }

        [WebAppInteropObjectMethod("delete")]
        public async Task DeleteAsync(string propertyName)
        {
            await DeleteValueAsync(propertyName);
        }

        protected abstract Task<object> GetValueAsync(string settingName);

        protected abstract Task<IInAppSettingValueContainer> GetAllValuesAsync();

        protected abstract Task SetValueAsync(string settingName, object value);

        protected abstract Task SetMultipleValuesAsync(Action<IInAppSettingValueConfigurator> configurator, bool overwrite);

        protected abstract Task DeleteValueAsync(string settingName);
    }
}
