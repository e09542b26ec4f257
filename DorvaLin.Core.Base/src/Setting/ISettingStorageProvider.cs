/*
 * Hands out the global setting storage or a storage for a named section.
 */
namespace DorvaLin.Core.Base.Setting
{
    public interface ISettingStorageProvider
    {
        ISettingStorage Global { get; }

        ISettingStorage GetForSection(string sectionName);
    }
}
