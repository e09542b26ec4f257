/*
 * Setting type that accumulates several key/value pairs through AddValue.
 */
namespace LorleRix.DomainEntity.Settings.SettingTypes
{
    public interface IComplexMultipleSettingType : IComplexSettingType
    {
        void AddValue(string key, string value);
    }
}
