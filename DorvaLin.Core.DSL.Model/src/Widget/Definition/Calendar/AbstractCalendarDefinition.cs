/*
 * Gathers the members the calendar definitions share: the view mode to start in, an intent for
 * opening a record, and extra object types. It has no full name of its own; CalendarDefinition and
 * TimeRecordingCalendarDefinition each add one.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Calendar
{
    public abstract class AbstractCalendarDefinition : WidgetDefinition, IAbstractCalendarDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "initialViewMode")]
        public CalendarViewMode InitialViewMode { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "openRecordAction")]
        public IntentProperty OpenRecordAction { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "additionalObjectTypes")]
        public IList<ObjectTypeProperty> AdditionalObjectTypes { get; set; }
    }
}
