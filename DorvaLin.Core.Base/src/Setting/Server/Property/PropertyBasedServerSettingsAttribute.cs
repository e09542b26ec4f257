/*
 * Attribute carrying an optional object type name, which is null unless set.
 */
namespace DorvaLin.Core.Base.Setting.Server.Property
{
    public class PropertyBasedServerSettingsAttribute : System.Attribute
    {
        public string ObjectTypeName { get; set; }
    }
}
