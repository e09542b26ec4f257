/*
 * Defines a table widget over mass data. It declares its own EntryAction because it does not
 * derive from IListBaseDefinition.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ITableDefinition : IWidgetDefinition, IMassDataViewerDefinition
    {
        ActionProperty EntryAction { get; set; }
    }
}
