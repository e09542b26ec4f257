/*
 * Defines a plain list over mass data with a flag that hides the caption shown when no entries are
 * found.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IListDefinition : IListBaseDefinition, IMassDataViewerDefinition
    {
        bool HideNoEntriesFoundCaption { get; set; }
    }
}
