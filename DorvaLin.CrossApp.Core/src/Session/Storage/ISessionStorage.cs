/*
 * Describes where a session keeps its state: a named value section, a setting store, and separate
 * data and cache folders.
 */
using VelreRa.Storage;
using DorvaLin.Core.Base.Setting;

namespace DorvaLin.CrossApp.Core.Session.Storage
{
    public interface ISessionStorage
    {
        string ValueStorageSection { get; }

        ISettingStorage SettingStorage { get; }

        ICrossPlatformFolder DataFolder { get; }

        ICrossPlatformFolder CacheFolder { get; }
    }
}
