/*
 * Top, middle or bottom text alignment; Top is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Drawing
{
    public enum CrossTextVerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }
}
