/*
 * How a button presents itself: nothing, icon, caption, or both, where NONE is zero.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public enum ButtonStyle
    {
        NONE,
        ICON,
        CAPTION,
        ICON_AND_CAPTION,
    }
}
