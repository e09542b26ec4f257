/*
 * Horizontal alignment for widgets, where NONE is the zero default.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public enum Alignment
    {
        NONE,
        LEFT,
        CENTER,
        RIGHT,
    }
}
