/*
 * Auto-hide setting: inherit it, or turn it on or off.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public enum AutoHide
    {
        INHERIT,
        ENABLED,
        DISABLED
    }
}
