/*
 * Auto-hide setting for widgets. INHERIT is the zero value, so a field left unset means INHERIT.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public enum AutoHideMode
    {
        INHERIT,
        ENABLED,
        DISABLED,
    }
}
