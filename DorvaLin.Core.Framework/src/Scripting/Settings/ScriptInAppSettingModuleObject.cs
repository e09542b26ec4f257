/*
 * Exposes one in-app setting to scripts. CreateAsync preloads the effective value, get returns
 * that cached value, and set and delete update the cache at once, then start the store write
 * without awaiting it. Instances are not reused across contexts because each one caches a single
 * setting's value.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.InApp.Settings;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Modules;

namespace DorvaLin.Core.Framework.Scripting.Settings
{
    public class ScriptInAppSettingModuleObject : ScriptModuleObjectBase
    {
        /// <summary>
        /// Awaiting the effective value here lets Get stay synchronous.
        /// </summary>
        public static async Task<ScriptInAppSettingModuleObject> CreateAsync(IInAppSettings inAppSettings, string settingName)
        {
            var value = await inAppSettings.GetEffectiveValueAsync<object>(settingName);

            return new ScriptInAppSettingModuleObject(inAppSettings, settingName, value);
        }

        private readonly IInAppSettings _inAppSettings;
        private readonly string _settingName;

        private object _value;

        public override ScriptModuleObjectReusingStrategy ReusingStrategy => ScriptModuleObjectReusingStrategy.NotReused;

        private ScriptInAppSettingModuleObject(IInAppSettings inAppSettings, string settingName, object value)
        {
            _inAppSettings = inAppSettings;
            _settingName = settingName;
            _value = value;
        }

        [ScriptObjectMethod("get")]
        public object Get()
        {
            return _value;
        }

        [ScriptObjectMethod("set")]
        public void Set(object newValue)
        {
            var definition = _inAppSettings.GetDefinition(_settingName);
            // Setting a value equal to the definition's default acts as delete, so no explicit
            // copy of the default is stored. The comparison is object equality, so a boxed int 5
            // does not match a boxed long 5.
            if (Equals(newValue, definition.GetDefaultValue<object>()))
            {
                Delete();

                return;
            }

            _value = newValue;
            // The store write is not awaited, so a Get right after returns newValue whether or not
            // the write has finished.
            _inAppSettings.SetValueForScopeAsync<object>(_settingName, definition.Scope, newValue).Forget();
        }

        [ScriptObjectMethod("delete")]
        public void Delete()
        {
            var definition = _inAppSettings.GetDefinition(_settingName);
            // After delete, Get returns the definition's default.
            _value = definition.GetDefaultValue<object>();
            _inAppSettings.DeleteValueForScopeAsync(_settingName, definition.Scope).Forget();
        }
    }
}
