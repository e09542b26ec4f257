using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Cockpit
{
    /// <summary>
    /// The cockpit: the overview of the day, made of sections and groups of sections.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.cockpit.Cockpit")]
    public class CockpitDefinition : WidgetDefinition, ICockpitDefinition, IContainerDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    [WidgetDefinitionFullName("dorvalin.cockpit.CockpitGroup")]
    public class CockpitGroupDefinition : WidgetDefinition, ICockpitGroupDefinition, ICaptionedItemDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    /// <summary>
    /// The appointment section of the cockpit, with the records attached to the appointments.
    /// </summary>
    public class AppointmentCockpitSectionDefinition : CompositeCockpitSectionDefinition
    {
    }
}
