/*
 * Setting type holding a single value, assigned as a string through SetValue.
 */
namespace LorleRix.DomainEntity.Settings.SettingTypes
{
    public interface IComplexSingleSettingType : IComplexSettingType
    {
        void SetValue(string propertyValue);
    }
}
