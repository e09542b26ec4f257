/*
 * Gives the shared calendar members the full name of the standard calendar.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Calendar
{
    [WidgetDefinitionFullName("smartdesign.base.Calendar")]
    public class CalendarDefinition : AbstractCalendarDefinition
    {
    }
}
