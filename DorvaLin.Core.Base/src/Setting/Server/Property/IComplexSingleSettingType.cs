namespace DorvaLin.Core.Base.Setting.Server.Property
{
    /// <summary>
    /// Describes a complex settings property with one value (or simply said, an object)
    /// </summary>
    public interface IComplexSingleSettingType : IComplexSettingType
    {
        /// <summary>
        /// Assigns the passed in single property value
        /// </summary>
        void SetValue(string propertyValue);
    }
}
