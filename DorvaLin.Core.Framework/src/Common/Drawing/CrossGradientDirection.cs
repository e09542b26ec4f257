/*
 * Horizontal or vertical gradient direction; Horizontal is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Drawing
{
    public enum CrossGradientDirection
    {
        Horizontal,
        Vertical
    }
}
