/*
 * Describes a standard phone field that inherits the field and auto-hiding settings. It adds a
 * color wrapped in ScriptableProperty and a kind that picks one of three phone slots.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IStandardPhoneFieldWidgetDefinition : IAbstractFieldDefinition, IAutoHidingDefinition
    {
        StandardPhoneFieldKind Kind { get; set; }
        ScriptableProperty<ColorProperty> Color { get; set; }
    }

    /// <summary>
    /// Members are numbered 0 to 2 in declaration order, so StandardPhone1 is the default, and
    /// reordering changes each member's number.
    /// </summary>
    public enum StandardPhoneFieldKind
    {
        StandardPhone1,
        StandardPhone2,
        StandardPhone3
    }
}
