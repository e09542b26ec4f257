/*
 * Show is 0 and so the default for an unset value, Hide is 1 and Auto is 2.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    public enum ExtendedListEntryMode
    {
        Show,
        Hide,
        Auto
    }
}
