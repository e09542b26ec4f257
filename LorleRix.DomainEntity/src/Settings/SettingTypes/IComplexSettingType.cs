namespace LorleRix.DomainEntity.Settings.SettingTypes
{
    /// <summary>
    /// A server setting whose text value is parsed into a structured value (a dictionary or a
    /// set of separated values).
    /// </summary>
    public interface IComplexSettingType
    {
    }
}
