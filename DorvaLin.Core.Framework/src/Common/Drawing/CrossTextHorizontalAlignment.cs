/*
 * Left, centre or right text alignment; Left is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Drawing
{
    public enum CrossTextHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
