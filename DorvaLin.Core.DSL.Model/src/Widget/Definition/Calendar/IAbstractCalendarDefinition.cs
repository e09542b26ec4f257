/*
 * Shared calendar settings: the initial view mode (Day when unset, as the zero value), an intent
 * for opening a record, and a mutable list of additional object types.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Calendar
{
    public interface IAbstractCalendarDefinition : IBaseWidgetDefinition
    {
        CalendarViewMode InitialViewMode { get; set; }

        IntentProperty OpenRecordAction { get; set; }

        IList<ObjectTypeProperty> AdditionalObjectTypes { get; set; }
    }
}
