using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Calendar
{
    /// <summary>
    /// The calendar of the time recording app; the products give it their time recording
    /// calendar view models.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.time.TimeRecordingCalendar")]
    public class TimeRecordingCalendarDefinition : AbstractCalendarDefinition
    {
    }
}
