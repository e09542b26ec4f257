/*
 * The two ways a table can display, as a summary or as columns.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public enum TableDisplayMode
    {
        Summary,
        Columns
    }
}
