namespace DorvaLin.Core.Base.Setting.Server.Property
{
    /// <summary>
    /// Describes a complex settings property with multiple values (or a key-vallaue store)
    /// </summary>
    public interface IComplexMultipleSettingType : IComplexSettingType
    {
        /// <summary>
        /// Adds/assigns the passed in property key-value pair
        /// </summary>
        void AddValue(string key, string value);
    }
}
