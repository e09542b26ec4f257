/*
 * Colour scale choices: none, red to green, or green to red.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    public enum ColorScheme
    {
        None,
        RED_TO_GREEN,
        GREEN_TO_RED
    }
}
