/*
 * Top, middle or bottom geometric alignment; Top is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Geometry
{
    public enum CrossVerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }
}
