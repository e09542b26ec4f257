/*
 * Three modes numbered 0 to 2, so Always is the value an unset field holds.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    public enum PartsVisibilityMode
    {
        Always,
        Hidden,
        Collapsed
    }
}
