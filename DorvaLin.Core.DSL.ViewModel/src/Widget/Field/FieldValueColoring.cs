/*
 * Chooses how a field value is colored: none, background or bar.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public enum FieldValueColoring
    {
        None,
        Background,
        Bar
    }
}
