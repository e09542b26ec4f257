/*
 * Light and regular styles, each upright or italic; Light is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Drawing
{
    public enum CrossFontStyle
    {
        Light,
        LightItalic,
        Regular,
        RegularItalic
    }
}
