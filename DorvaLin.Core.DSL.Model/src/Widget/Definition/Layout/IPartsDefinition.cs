/*
 * Defines a widget with a list of part widgets, one fixed-position widget and a visibility mode
 * for the parts. It owns its children through ICustomChildOwnerWidgetDefinition rather than
 * IContainerDefinition.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IPartsDefinition : IWidgetDefinition, ICustomChildOwnerWidgetDefinition
    {
        IBaseWidgetDefinition FixedPositionContent { get; set; }
        IList<IBaseWidgetDefinition> Parts { get; set; }
        PartsVisibilityMode PartsVisibilityMode { get; set; }
    }
}
