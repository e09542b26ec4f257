namespace DorvaLin.Core.Base.Setting.Server.Property
{
    /// <summary>
    /// A settings property type that parses its own server values instead of being converted
    /// from text by the loader.
    /// </summary>
    public interface IComplexSettingType
    {
    }
}
