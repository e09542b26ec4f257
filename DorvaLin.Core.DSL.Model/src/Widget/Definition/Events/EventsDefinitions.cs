using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Events
{
    /// <summary>
    /// The registrations of an event, grouped by their state.
    /// </summary>
    public interface IGroupedRegistrationListDefinition : IListBaseDefinition, IWidgetDefinition, ICaptionedItemDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.event.GroupedRegistrationList")]
    public class GroupedRegistrationListDefinition : ListBaseDefinition, IGroupedRegistrationListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }

    /// <summary>
    /// Selects the appointments of an event a registration takes part in.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.event.RegisteredAppointmentsSelector")]
    public class RegisteredAppointmentsSelectorDefinition : WidgetDefinition, ICaptionedItemDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}
