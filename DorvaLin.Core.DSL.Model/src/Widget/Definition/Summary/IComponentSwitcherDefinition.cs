/*
 * Defines a widget with one main child, through ISingleChildOwnerWidgetDefinition, plus a separate
 * SmallContent widget.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IComponentSwitcherDefinition : IWidgetDefinition, ISingleChildOwnerWidgetDefinition
    {
        IBaseWidgetDefinition SmallContent { get; set; }
    }
}
