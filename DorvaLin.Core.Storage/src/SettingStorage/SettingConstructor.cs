/*
 * Builds settings through the IOC container and assigns their id; AUserSpecificSetting yields a
 * setting whose key carries a login-id prefix.
 */
using DorvaLin.Core.Base;

namespace DorvaLin.Core.Storage.SettingStorage
{
    public static class SettingConstructor
    {
        public static Setting<T> ASetting<T>(string id)
        {
            return IOC.Construct<Setting<T>>().WithId(id);

        }
        public static Setting<T> AUserSpecificSetting<T>(string id)
        {
            return IOC.Construct<UserSpecificSetting<T>>().WithId(id);
        }
    }
}
