/*
 * Left, centre or right geometric alignment; Left is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Geometry
{
    public enum CrossHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
