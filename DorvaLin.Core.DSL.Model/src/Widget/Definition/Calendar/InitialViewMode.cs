/*
 * Calendar view modes for the starting view: day or week.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Calendar
{
    public enum InitialViewMode
    {
        DAY_VIEW, WEEK_VIEW
    }
}
