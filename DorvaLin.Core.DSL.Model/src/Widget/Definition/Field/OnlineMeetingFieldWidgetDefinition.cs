using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    /// <summary>
    /// A field holding the link of an online meeting.
    /// </summary>
    public interface IOnlineMeetingFieldWidgetDefinition : IFieldWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.appointment.OnlineMeetingField")]
    public class OnlineMeetingFieldWidgetDefinition : FieldWidgetDefinition, IOnlineMeetingFieldWidgetDefinition
    {
    }
}
